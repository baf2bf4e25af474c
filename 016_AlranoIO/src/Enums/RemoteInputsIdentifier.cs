namespace Alrano.IO.Enums
{
    /// <summary>
    /// Provides an enumeration to identify the input types.
    /// </summary>
    public enum RemoteInputsIdentifier
    {
        /// <summary>
        /// Based on LSTC and similar lighting controllers.
        /// </summary>
        DefaultRemoteInputs,

        /// <summary>
        /// Based on the CenCom MicroLink protocol.
        /// </summary>
        CenComMicroLinkRemoteInputs
    }
}
