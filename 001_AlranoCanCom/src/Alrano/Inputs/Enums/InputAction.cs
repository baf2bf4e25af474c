using Alrano.CanCom.Input;
using Alrano.CanCom.Output;
using Alrano.Infrastructure.Devices.Base;
using Alrano.Infrastructure.Devices.Lightbar;

namespace Alrano.Inputs.Enums
{
    /// <summary>
    /// DoNothing is the zero default, so an action that is never set does nothing.
    /// </summary>
    public enum InputAction
    {
        DoNothing,
        Activate,
        Deactivate,
        Pause,
        SetState
    }
}
