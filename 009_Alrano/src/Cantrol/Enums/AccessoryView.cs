namespace Alrano.Cantrol.Enums
{
    /// <summary>
    /// Two views for accessory setup; with no explicit values, One is zero and is the default.
    /// </summary>
    public enum AccessoryView
    {
        One,
        Two
    }
}
