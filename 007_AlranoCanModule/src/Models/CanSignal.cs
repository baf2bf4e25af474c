using System;
using System.Collections.ObjectModel;

namespace Alrano.CanModule.Models
{
    public class CanSignal
	{
		#region Properties

		public byte[]				AlranoId { get; set; }				// <--- 4 bytes
		public String				Name { get; set; }

		public CanMessage			Message { get; set; }

		public String				FunctionName { get; set; }

		public String				TripPointName { get; set; }

		public String				StateName { get; set; }

		public Collection<UInt16>	Dependencies { get; set; }

		public CanSignalFlags		Flags { get; set; }					// <--- 1 byte			

		public byte					InputId { get; set; }				// <--- 1 byte (Endianness does not matter for single byte)

		public byte					State { get; set; }					// <--- 1 byte (Endianness does not matter for single byte)

		public byte					Level { get; set; }					// <--- 1 byte (Endianness does not matter for single byte)
		
		public byte					CanMessageIndex { get; set; }		// <--- 1 byte

		public byte					Offset { get; set; }				// <--- 1 byte

		public byte					Width { get; set; }					// <--- 1 byte

		public byte					Multiplier { get; set; }			// <--- 1 byte

		public byte					Divisor { get; set; }				// <--- 1 byte

		public byte[]				FunctionOffset { get; set; }		// <--- 2 bytes

		public byte[]				TripPointOffset { get; set; }		// <--- 2 bytes

		#endregion Properties

		#region Methods
		
        /// <summary>
        /// Produces one 13-byte signal entry (SignalEntrySize): nine single bytes then two 2-byte
        /// offsets.
        /// </summary>
        public byte[] ToBytes()
        {
            // Both offsets must be exactly 2 bytes; a null array throws NullReferenceException
            // here.
            if (2 != FunctionOffset.Length)
                throw new ArgumentOutOfRangeException("FunctionName");

            if (2 != TripPointOffset.Length)
                throw new ArgumentOutOfRangeException("TripPointOffset");

            return new byte[]
            {
                Flags.Flags,            // <---  1 byte
                InputId,                // <---  1 byte
                State,                  // <---  1 byte
                Level,                  // <---  1 byte
                CanMessageIndex,        // <---  1 byte
                Offset,                 // <---  1 byte
                Width,                  // <---  1 byte
                Multiplier,             // <---  1 byte
                Divisor,                // <---  1 byte
                FunctionOffset[0],      //     & 
                FunctionOffset[1],      // <--- 2 bytes
                TripPointOffset[0],     //     &
                TripPointOffset[1]      // <--- 2 bytes
            };
	  	}

        #endregion Methods
    }
}
