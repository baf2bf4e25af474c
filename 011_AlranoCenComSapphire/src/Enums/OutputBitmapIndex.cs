namespace Alrano.CenCom.Sapphire.Enums
{
    /// <summary>
    /// Bitmap indices of the controller's brake outputs (Output9 and Output10).
    /// </summary>
    public enum OutputBitmapIndex : byte
    {
        Primary_Brake = 8,
        Secondary_Brake = 9,
    }
}
