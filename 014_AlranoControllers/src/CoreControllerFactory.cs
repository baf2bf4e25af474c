using Alrano.CanTables;
using Alrano.CanTables.Interfaces;

namespace Alrano.Controllers
{
    /// <summary>
    /// Abstract class to be inherited by concrete factory for creating customized core controllers.
    /// </summary>
    public abstract class CoreControllerFactory
    {
        #region Constructor

        /// <summary>
        /// Protected default constructor.
        /// </summary>
        protected CoreControllerFactory()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Abstract method for building the core controller for a particular application.
        /// </summary>
        /// <returns>The core controller.</returns>
        public abstract CoreController BuildCoreController();

        /// <summary>
        /// Abstract method for building the core controller for a particular application. This method
        /// uses a specified table to create the core controller.
        /// </summary>
        /// <typeparam name="TGuiTable">The type of the configuration table that contains the
        /// user preferences for the core controller.</typeparam>
        /// <param name="table">The table from which to build the core controller.</param>
        /// <returns>The core controller, built from a table specified by the user.</returns>
        public abstract CoreController BuildCoreController<TGuiTable>(
            ConfigurationTable<TGuiTable> table)
            where TGuiTable : IGuiTable, new();

        #endregion
    }
}
