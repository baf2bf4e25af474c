/*
 * Serializes the GUI table as a version byte, the 16 vehicle UUID bytes, then the input signal
 * bytes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Alrano.IO.Enums;

namespace Alrano.CanModule.Models
{
    public class CanModuleGuiTable
    {
		#region Properties

		public Guid VehicleUuid { get; set; }
		
		public byte[] InputSignals { get; set; }

		#endregion Properties



		#region Methods

		/// <summary>
		/// The default 16 inputs give 1 + 16 + 16 = 33 bytes, which is GuiTableLength; the UUID
		/// starts at offset 1 and the inputs at 17.
		/// </summary>
		public Collection<byte> Bytes(ByteOrder byteorder)
		{
			var guiTable = new List<byte>(Statics.CanModuleSettings.GuiTableLength) { Statics.CanModuleSettings.GuiVersion };
			guiTable.AddRange(VehicleUuid.ToByteArray());
			guiTable.AddRange(InputSignals);

			return new Collection<byte>(guiTable);
		}

		#endregion Methods
	
	
		#region Constrctors

		public CanModuleGuiTable()
		{
			InputSignals = new byte[16];
		}

		#endregion Constructors
	}
}
