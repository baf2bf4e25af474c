using Alrano.IO.Enums;

namespace Alrano.ControlHeads.Model
{
    /// <summary>
    /// The control head of a configuration, known by its identifier.
    /// </summary>
    public class CoreControlHead
    {
        public CoreControlHead(ControlHeadIdentifier controlHeadIdentifier)
        {
            ControlHeadIdentifier = controlHeadIdentifier;
        }

        public ControlHeadIdentifier ControlHeadIdentifier { get; private set; }
    }
}
