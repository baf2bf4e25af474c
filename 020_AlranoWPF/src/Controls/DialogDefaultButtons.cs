namespace Alrano.WPF.Controls
{
    // Names callers give the dialog's DefaultButton (1 is the first button).

    public static class AlranoDialogWindowButton
    {
        public const int One = 1;
    }

    public static class AlranoDialogWindowDefaultButton
    {
        public const int AcceptOrContinue = 1;
    }

    public static class ButtonPosition
    {
        public const int ButtonOne = 1;
    }
}
