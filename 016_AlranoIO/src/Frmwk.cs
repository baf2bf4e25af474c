/*
 * Holds the category, rule and justification strings that code analysis suppression attributes
 * take, grouped by role.
 */
namespace Alrano.IO
{
    /// <summary>
    /// Texts of the code analysis suppressions.
    /// </summary>
    internal static class Frmwk
    {
        internal static class FxCopCategories
        {
            public const string Design = "Microsoft.Design";
        }

        internal static class FxCopRules
        {
            /// <summary>
            /// Each rule string joins the rule's CA number and its name with a colon, the form a
            /// suppression's check id takes.
            /// </summary>
            public const string CA1031_DoNotCatchGeneralExceptionTypes = "CA1031:DoNotCatchGeneralExceptionTypes";
            public const string CA1062_ValidateArgumentsOfPublicMethods = "CA1062:ValidateArgumentsOfPublicMethods";
        }

        internal static class FxCopJustifications
        {
            public const string ArgumentNotNull = "The argument is checked for null before use.";
        }
    }
}
