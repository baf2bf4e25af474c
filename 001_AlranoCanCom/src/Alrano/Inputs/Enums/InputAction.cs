/*
 * Lists the actions an input can trigger; its alias names reuse the values of DoNothing or
 * SetState.
 */
using Alrano.CanCom.Input;
using Alrano.CanCom.Output;

namespace Alrano.Inputs.Enums
{
    public enum InputAction
    {
        DoNothing,
        Activate,
        Deactivate,
        Pause,
        SetState,

        /// <summary>
        /// These aliases all equal 0, so converting 0 to text may yield any of them.
        /// </summary>
        None = DoNothing,
        Unknown = DoNothing,
        Blank = DoNothing,
        ArmToNone = DoNothing,
        Disabled = DoNothing,
        ArmState = SetState
    }
}
