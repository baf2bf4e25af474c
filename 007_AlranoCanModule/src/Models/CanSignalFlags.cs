/*
 * Wraps one signal flag byte and exposes single bits of it as booleans, using the masks in
 * Chip.Settings.
 */
namespace Alrano.CanModule.Models
{
    public class CanSignalFlags
    {
        #region Properties

        public byte Flags { get; private set; }

        public bool IsGhost {
            get { return (Statics.Chip.Settings.CANSIGNAL_FLAG_GHOST == (Flags & Statics.Chip.Settings.CANSIGNAL_FLAG_GHOST)); }
            // Sets or clears only the ghost bit (0x08): flags 0x10 become 0x18 on true and go back
            // to 0x10 on false.
            set { Flags = (byte)((value == true) ? (Flags |  Statics.Chip.Settings.CANSIGNAL_FLAG_GHOST)
                                                 : (Flags & ~Statics.Chip.Settings.CANSIGNAL_FLAG_GHOST)); } }

        public bool IsAnalogOutput
        	{ get { return Statics.Chip.Settings.CANSIGNAL_FLAG_ANALOGOUTPUT == (Flags & Statics.Chip.Settings.CANSIGNAL_FLAG_ANALOGOUTPUT); } }

        #endregion Properties



        public CanSignalFlags(byte signalFlags)
        {
            Flags = signalFlags;
        }
    }
}
