/*
 * Selects which kind of value, enum, int or string, a convert-back produces.
 */
namespace Alrano.Utilities.Converters.Binding {
	public enum ConvertBackType {
		Enum,
		Int,
		String,
	}
}
