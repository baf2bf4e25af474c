/*
 * Win32 message codes for simulating button clicks; the values match the Windows API headers.
 */
namespace Alrano.Updater
{
    public enum SendMessageMessages : uint
    {
        BM_CLICK        = 0x00F5,
        WM_LBUTTONDOWN  = 0x0201,
        WM_LBUTTONUP    = 0x0202,
    }
}
