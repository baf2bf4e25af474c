/*
 * Colors as single bits from 0x01 to 0x20 under [Flags]; each paired name ORs two bits, so RedBlue
 * is 0x10 | 0x02 = 0x12.
 */
using System;

namespace Alrano.IO.Enums
{
    [Flags]
    public enum LightheadColors
    {
        None = 0x00,
        Amber = 0x01,
        Blue = 0x02,
        Clear = 0x04,
        Green = 0x08,
        Red = 0x10,
        White = 0x20,
        RedClear = Red | Clear,
        AmberClear = Amber | Clear,
        RedBlue = Red | Blue,
        RedGreen = Red | Green,
        BlueClear = Blue | Clear,
        GreenClear = Green | Clear,
        RedAmber = Red | Amber,
        BlueAmber = Blue | Amber,
        NULL = None
    }
}
