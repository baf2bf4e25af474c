namespace Alrano.IO.Enums
{
    /// <summary>
    /// How global rules are combined.
    /// </summary>
    public enum GlobalRulesRelationship
    {
        And = 0,
        Or = 1
    }
}
