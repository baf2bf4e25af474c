// Test-only stand-in for WPF's PresentationCore, which Mono lacks: the cursor override that CantrolConfiguration's and
// CenComConfiguration's newer-version check clears (Mouse.OverrideCursor, Cursor).
namespace System.Windows.Input
{
    public sealed class Cursor
    {
    }

    public static class Mouse
    {
        public static Cursor OverrideCursor { get; set; }
    }
}
