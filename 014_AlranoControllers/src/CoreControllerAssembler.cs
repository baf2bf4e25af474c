using Alrano.CanTables;
using Alrano.CanTables.Interfaces;
using Alrano.Controllers.Properties;

namespace Alrano.Controllers
{
    /// <summary>
    /// Static class that provides a single methods for building a <see cref="CoreController"/> from
    /// a <see cref="CoreControllerFactory"/>.
    /// </summary>
    public sealed class CoreControllerAssembler
    {
        #region Constructor

        /// <summary>
        /// Default constructor - private since this is a static class.
        /// </summary>
        private CoreControllerAssembler()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Static method that returns a new instance of the <see cref="CoreController"/>
        /// class.
        /// </summary>
        /// <param name="coreControllerFactory">The factory class from which to build a
        /// core controller object.</param>
        /// <returns>A new instance of the <see cref="CoreController"/> class.</returns>
        public static CoreController AssembleCoreController(
            CoreControllerFactory coreControllerFactory)
        {
            // Both arguments are checked before anything is built, so a null factory fails here
            // and never reaches the factory's own code.
            if (coreControllerFactory == null)
            {
                throw new System.ArgumentNullException(
                    Alrano.Controllers.Properties.Strings.CoreControllerFactoryParameter);
            }

            // The assembler adds nothing beyond the null check. The concrete factory subclass
            // decides how the controller is built and which type is returned.
            return coreControllerFactory.BuildCoreController();
        }

        /// <summary>
        /// Static method that returns a new instance of the <see cref="CoreController"/>
        /// class.
        /// </summary>
        /// <typeparam name="TGuiTable">The type of the configuration table that contains the
        /// user preferences for the core controller.</typeparam>
        /// <param name="coreControllerFactory">The factory class from which to build a
        /// core controller object.</param>
        /// <param name="table">The configuration table, which contains user preferences, used
        /// to build the core controller.</param>
        /// <returns>A new instance of the <see cref="CoreController"/> class.</returns>
        public static CoreController AssembleCoreController<TGuiTable>(
            CoreControllerFactory coreControllerFactory,
            ConfigurationTable<TGuiTable> table)
            where TGuiTable : IGuiTable, new()
        {
            // The factory is checked before the table, so when both are null the error names the
            // factory.
            if (coreControllerFactory == null)
            {
                throw new System.ArgumentNullException(
                    Alrano.Controllers.Properties.Strings.CoreControllerFactoryParameter);
            }

            // Null is rejected here, but an empty table is passed through unchanged. Any check of
            // its contents is left to the factory.
            if (table == null)
            {
                throw new System.ArgumentNullException(
                    Alrano.Controllers.Properties.Strings.ConfigurationTableParameter);
            }

            // The type argument is stated explicitly so the generic overload is called with the
            // same TGuiTable constraint as this method.
            return coreControllerFactory.BuildCoreController<TGuiTable>(table);
        }

        #endregion
    }
}
