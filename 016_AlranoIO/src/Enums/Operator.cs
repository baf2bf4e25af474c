/*
 * Comparison operators: 0 is equality and 1 inequality; EqualTo and NotEqualTo alias them with
 * matching descriptions.
 */
using System.ComponentModel;

namespace Alrano.IO.Enums
{
    public enum Operator
    {
        [Description("equals")]
        Equals = 0x00,
        [Description("is not equal to")]
        NotEquals = 0x01,
        [Description("equals")]
        EqualTo = Equals,
        [Description("is not equal to")]
        NotEqualTo = NotEquals
    }
}
