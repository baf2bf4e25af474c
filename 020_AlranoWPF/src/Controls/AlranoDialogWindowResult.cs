using System.ComponentModel;

namespace Alrano.WPF.Controls
{
    /// <summary>
    /// Result of a dialog button. The description is the button's default text. Names that stand
    /// for the same button are aliases of one value and carry the same description.
    /// </summary>
    public enum AlranoDialogWindowResult
    {
        [Description("OK")]
        None = 0,

        [Description("OK")]
        OK = 1,
        [Description("OK")]
        Ok = OK,
        [Description("OK")]
        OK_OPTION = OK,

        [Description("Yes")]
        Yes = 2,

        [Description("No")]
        No = 3,

        [Description("Cancel")]
        Cancel = 4,

        [Description("Save")]
        Save = 5,

        [Description("Don't Save")]
        DontSave = 6,

        [Description("Yes")]
        ButtonOne = 7,
        [Description("Yes")]
        Button1 = ButtonOne,
        [Description("Yes")]
        ButtonOneCommand = ButtonOne,
        [Description("Yes")]
        Affirmative = ButtonOne,

        [Description("No")]
        ButtonTwo = 8,
        [Description("No")]
        Button2 = ButtonTwo,
        [Description("No")]
        ButtonTwoCommand = ButtonTwo,
        [Description("No")]
        Negative = ButtonTwo
    }
}
