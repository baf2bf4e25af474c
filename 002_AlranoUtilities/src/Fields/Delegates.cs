/*
 * Delegate shapes taking a Field: pack, unpack, and an external lookup that returns byte field
 * elements.
 */
using System.Collections.ObjectModel;

namespace Alrano.Utilities.Fields {
	public delegate void PackField(Field field);

	public delegate void UnpackField(Field field);

	public delegate ObservableCollection<FieldElement<byte>> RetrieveValueExternally(Field field);
}
