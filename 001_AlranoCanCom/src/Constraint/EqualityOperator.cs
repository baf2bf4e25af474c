/*
 * Comparison operators for constraints; each Description gives display text, empty for None.
 */
using System.ComponentModel;

namespace Alrano.CanCom.Constraint
{
    public enum EqualityOperator
    {
        [Description("")]
        None = 0,
        [Description("equals")]
        Equals,
        [Description("is not equal to")]
        NotEquals
    }
}
