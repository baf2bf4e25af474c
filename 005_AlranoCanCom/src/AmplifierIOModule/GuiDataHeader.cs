using System;
using System.Collections.ObjectModel;
using Alrano.Utilities;
using Alrano.Utilities.Enums;
using Alrano.Utilities.Interfaces;

namespace Alrano.CanCom.AmplifierIOModule
{
	/// <summary>
	/// Implements the ITableHeader interface to create the GUI data header.
	/// </summary>
	class GuiDataHeader : ITableHeader
	{
		/// <summary>
		/// Size 26 is the byte count Bytes returns: ten 16-bit fields, two style bytes and two more
		/// 16-bit fields (10 × 2 + 2 + 2 × 2 = 26).
		/// </summary>
		public GuiDataHeader() : base() {
			//Create the header
			this.Size = 26;
			// Written as F0 02 in big-endian order and as 02 F0 otherwise.
			this.Signature = 0xF002;
		}
		
		#region ITableHeader Members

		/// <summary>
		/// Address for the software version number.
		/// </summary>
		public Int32 SoftwareVersionNumberOffset { get; set; }

		/// <summary>
		/// Address for the button label abbreviations.
		/// </summary>
		public Int32 ButtonLabelAbbreviationsStart { get; set; }

		/// <summary>
		/// Address for the input name full text.
		/// </summary>
		public Int32 InputNameFullTextStart { get; set; }

		/// <summary>
		/// Address for the input image indicies.
		/// </summary>
		public Int32 InputImageIndexStart { get; set; }

		/// <summary>
		/// Address for the lightbar indicies.
		/// </summary>
		public Int32 LightbarIndexStart { get; set; }

		/// <summary>
		/// Address for the output name full text.
		/// </summary>
		public Int32 OutputNamesStart { get; set; }

		/// <summary>
		/// Address for the customer info.
		/// </summary>
		public Int32 CustomerInfoStart { get; set; }

		/// <summary>
		/// Control head style byte. 
		/// The value is used to determine rocker vs hammer styles when determining image indiceis.
		/// </summary>
		public Byte ControlHeadStyle { get; set; }

		/// <summary>
		/// Arm style byte.
		/// The value is used to determine ST6T or SRT4V vs STV4 styles when determining image indicies.
		/// </summary>
		public Byte ArmStyle { get; set; }

		/// <summary>
		/// Address for the activation key.
		/// </summary>
		public Int32 ActivationKeyStart { get; set; }

		/// <summary>
		/// Address for the simulator positions.
		/// </summary>
		public Int32 SimulatorPositionsStart { get; set; }
		#endregion ITableHeader Members

		#region ITableHeader Convert To Byte Members
		/// <summary>
		/// The GUI data header as a collection of bytes.
		/// </summary>
		/// <param name="byteOrder"> Order of the byte to return.</param>
		/// <returns>The Collection of bytes.</returns>
		public Collection<Byte> Bytes(ByteOrder byteOrder) {
			// Field order here is the stored layout; moving one field shifts every field after it.
			// Each Int32 keeps only its low 16 bits, so 0x12345 is written as 23 45 big-endian,
			// and offsets must stay within 0 to 0xFFFF. Any byteOrder other than BigEndian puts
			// the low byte first. The two style bytes are written as is, whatever the order.
			// Checksum is written as currently set, so assign it before calling.
			return new Collection<Byte>(new Byte[] {
							byteOrder == ByteOrder.BigEndian ? (Byte)(this.Signature >> 8) : (Byte)(this.Signature & 0xFF),
							byteOrder == ByteOrder.BigEndian ? (Byte)(this.Signature & 0xFF) : (Byte)(this.Signature >> 8),
							byteOrder == ByteOrder.BigEndian ? (Byte)(this.Checksum >> 8) : (Byte)(this.Checksum & 0xFF),
							byteOrder == ByteOrder.BigEndian ? (Byte)(this.Checksum & 0xFF) : (Byte)(this.Checksum >> 8),
							byteOrder == ByteOrder.BigEndian ? (Byte)(this.Size >> 8) : (Byte)(this.Size & 0xFF),
							byteOrder == ByteOrder.BigEndian ? (Byte)(this.Size & 0xFF) : (Byte)(this.Size >> 8),
							byteOrder == ByteOrder.BigEndian ? (Byte)(this.SoftwareVersionNumberOffset >> 8) : (Byte)(this.SoftwareVersionNumberOffset & 0xFF),
							byteOrder == ByteOrder.BigEndian ? (Byte)(this.SoftwareVersionNumberOffset & 0xFF) : (Byte)(this.SoftwareVersionNumberOffset >> 8),
							byteOrder == ByteOrder.BigEndian ? (Byte)(this.ButtonLabelAbbreviationsStart >> 8) : (Byte)(this.ButtonLabelAbbreviationsStart & 0xFF),
							byteOrder == ByteOrder.BigEndian ? (Byte)(this.ButtonLabelAbbreviationsStart & 0xFF) : (Byte)(this.ButtonLabelAbbreviationsStart >> 8),
							byteOrder == ByteOrder.BigEndian ? (Byte)(this.InputNameFullTextStart >> 8) : (Byte)(this.InputNameFullTextStart & 0xFF),
							byteOrder == ByteOrder.BigEndian ? (Byte)(this.InputNameFullTextStart & 0xFF) : (Byte)(this.InputNameFullTextStart >> 8),
							byteOrder == ByteOrder.BigEndian ? (Byte)(this.InputImageIndexStart >> 8) : (Byte)(this.InputImageIndexStart & 0xFF),
							byteOrder == ByteOrder.BigEndian ? (Byte)(this.InputImageIndexStart & 0xFF) : (Byte)(this.InputImageIndexStart >> 8),
							byteOrder == ByteOrder.BigEndian ? (Byte)(this.LightbarIndexStart >> 8) : (Byte)(this.LightbarIndexStart & 0xFF),
							byteOrder == ByteOrder.BigEndian ? (Byte)(this.LightbarIndexStart & 0xFF) : (Byte)(this.LightbarIndexStart >> 8),
							byteOrder == ByteOrder.BigEndian ? (Byte)(this.OutputNamesStart >> 8) : (Byte)(this.OutputNamesStart & 0xFF),
							byteOrder == ByteOrder.BigEndian ? (Byte)(this.OutputNamesStart & 0xFF) : (Byte)(this.OutputNamesStart >> 8),
							byteOrder == ByteOrder.BigEndian ? (Byte)(this.CustomerInfoStart >> 8) : (Byte)(this.CustomerInfoStart & 0xFF),
							byteOrder == ByteOrder.BigEndian ? (Byte)(this.CustomerInfoStart & 0xFF) : (Byte)(this.CustomerInfoStart >> 8),
							this.ControlHeadStyle,
							this.ArmStyle,
							byteOrder == ByteOrder.BigEndian ? (Byte)(this.ActivationKeyStart >> 8) : (Byte)(this.ActivationKeyStart & 0xFF),
							byteOrder == ByteOrder.BigEndian ? (Byte)(this.ActivationKeyStart & 0xFF) : (Byte)(this.ActivationKeyStart >> 8),
							byteOrder == ByteOrder.BigEndian ? (Byte)(this.SimulatorPositionsStart >> 8) : (Byte)(this.SimulatorPositionsStart & 0xFF),
							byteOrder == ByteOrder.BigEndian ? (Byte)(this.SimulatorPositionsStart & 0xFF) : (Byte)(this.SimulatorPositionsStart >> 8),
							});
		}

		/// <summary>
		/// Returns the header free bytes.
		/// Removes the signature, checksum, and size.
		/// </summary>
		/// <param name="byteOrder">Order of the byte to return.</param>
		/// <returns>The Collection of bytes.</returns>
		public Collection<Byte> HeaderFreeBytes(ByteOrder byteOrder) {
			var bytes = new System.Collections.Generic.List<Byte>(this.Bytes(byteOrder));
			// Drops the first six bytes (signature, checksum and size), leaving the 20 bytes that
			// start at the software version offset. Size is not reduced to match.
			bytes.RemoveRange(0, 6);
			return new Collection<Byte>(bytes);
		}
		#endregion ITableHeader Convert To Byte Members

		#region IIntegrityCheck Members
		/// <summary>
		/// The size of the object.
		/// </summary>
		public Int32 Size { get; set; }

		/// <summary>
		/// The checksum of the object.
		/// </summary>
		public Int32 Checksum { get; set; }

		/// <summary>
		/// The signature of the object.
		/// </summary>
		public Int32 Signature { get; internal set; }
		#endregion
	}
}
