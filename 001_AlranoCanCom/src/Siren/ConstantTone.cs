/*
 * Named sequence of integer frequencies that serializes as little-endian 16-bit byte pairs.
 * ToString shows those bytes as hex through GlobalFunctions.ByteListToHexString. FrequenciesEqual
 * compares two sequences element by element, in order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alrano.Utilities;

namespace Alrano.CanCom.Siren
{
	public class ConstantTone
	{
		public ObservableCollection<int> Frequencies { get; internal set; }

		public int ListAddress { get; set; }

		public string Name { get; set; }

		/// <summary>
		/// Hex representation 
		/// LSB MSB
		/// </summary>
		public ObservableCollection<byte> ToneBytes
		{
			get
			{
				// A new collection is built on every read, so editing it never changes
				// Frequencies.
				var hexTone = new ObservableCollection<byte>();

				foreach (int freq in this.Frequencies)
				{
					hexTone.Add((byte)(freq & 0xFF));
					// Only the low 16 bits survive. For example, 1000 (0x03E8) becomes E8 and then
					// 03.
					hexTone.Add((byte)(freq >> 8));
				}
				return hexTone;
			}
		
		}


		/// <summary>
		/// Frequencies stays null here, so ToneBytes, ToString and FrequenciesEqual throw until it
		/// is set.
		/// </summary>
		public ConstantTone(){}


		public ConstantTone(string name, ObservableCollection<int> frequencies)
		{
			this.Name = name;
			this.Frequencies = frequencies;
		}


		public bool FrequenciesEqual(Collection<int> frequencies)
		{
			// A null argument or a different length returns false before any element is compared.
			if (frequencies == null || (this.Frequencies.Count != frequencies.Count))
				return false;
			

			for (int i = 0; i < frequencies.Count; i++)
			{
				if (this.Frequencies[i] != frequencies[i])
					return false;
			}
			return true;

		}

		public override string ToString()
		{
			var hexList = new List<byte>(this.ToneBytes);
			return GlobalFunctions.ByteListToHexString(hexList);
		}

	}
}
