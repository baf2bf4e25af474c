namespace Alrano.Cantrol.Enums
{
    /// <summary>
    /// None is zero, so an unset value means no lightbar is fitted.
    /// </summary>
    public enum LightbarOption
    {
        None,
        Yes
    }
}
