/*
 * Kinds of text content, such as numeric or hexadecimal, or all.
 */
namespace Alrano.Utilities.Enums {
    public enum TextType {
        Alpha,
        Numeric,
        AlphaNumeric,
        HexaDecimal,
        All,
    }
}
