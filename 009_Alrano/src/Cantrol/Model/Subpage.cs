using System.Windows.Media;
using Alrano.Cantrol.Enums;

namespace Alrano.Cantrol.Model
{
    /// <summary>
    /// Subpage stores the abbreviated name, color, and full name of the page the type represents
    /// </summary>
    public class Subpage
    {
        #region Public Constructors

        public Subpage(SubNavigationPage page, string name, string abbreviation, Brush color)
        {
            Abbreviation = abbreviation;
            Color = color;
            Name = name;
            Page = page;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Gets the Abbreviated Name for this page. Intended to be used with Tabs
        /// </summary>
        /// <value>
        /// The abbreviation.
        /// </value>
        public string Abbreviation { get; private set; }

        /// <summary>
        /// The brush is stored as given and may be shared with other users.
        /// </summary>
        public Brush Color { get; private set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the page.
        /// </summary>
        /// <value>
        /// The page.
        /// </value>
        public SubNavigationPage Page { get; private set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Falls back to the type name when Name is null or empty, so list displays always show
        /// some text.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Name))
            {
                return Name;
            }
            return GetType().ToString();
        }

        #endregion Public Methods
    }
}
