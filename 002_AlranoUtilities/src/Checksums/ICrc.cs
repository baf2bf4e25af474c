/*
 * CRC calculation over a byte array, an array from an offset, or a read-only byte collection.
 */
using System.Collections.ObjectModel;

namespace Alrano.Utilities.Checksums {
	public interface ICrc {
		int CalculateCrc(byte[] data);
		int CalculateCrc(byte[] data, int startIndex);
		int CalculateCrc(ReadOnlyCollection<byte> data);
	}
}
