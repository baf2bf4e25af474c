/*
 * Logical joins between constraints; each Description gives display text, empty for None.
 */
using System.ComponentModel;

namespace Alrano.CanCom.Constraint
{
    public enum LogicalOperator
    {
        [Description("")]
        None = 0,
        [Description("AND")]
        And,
        [Description("OR")]
        Or
    }
}
