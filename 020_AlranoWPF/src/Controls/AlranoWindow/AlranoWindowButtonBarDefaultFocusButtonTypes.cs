namespace Alrano.WPF.Controls.AlranoWindow
{
    /// <summary>
    /// Name callers give the dialog's DefaultButton (1 is the first button).
    /// </summary>
    public static class AlranoWindowButtonBarDefaultFocusButtonTypes
    {
        public const int ButtonOne = 1;
    }
}
