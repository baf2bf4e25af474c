/*
 * Input accessory kinds; CanModule and Auxiliary alias values 1 and 2.
 */
namespace Alrano.IO.Enums
{
    public enum InputAccessory
    {
        None = 0,
        CANport = 1,
        Expansion = 2,
        CanModule = CANport,
        Auxiliary = Expansion
    }
}
