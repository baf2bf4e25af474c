/*
 * Logical connectives 0 to 3; None and EmptyItemDefault share 0 and an empty Description.
 */
using System.ComponentModel;

namespace Alrano.IO.Enums
{
    public enum LogicalOperator
    {
        [Description("")]
        None = 0x00,
        [Description("AND")]
        And = 0x01,
        [Description("OR")]
        Or = 0x02,
        [Description("")]
        EmptyItemDefault = None,
        [Description("THEN")]
        Then = 0x03
    }
}
