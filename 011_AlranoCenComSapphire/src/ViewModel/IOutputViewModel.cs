/*
 * Settable members carry an output's pattern, modes and lamp state; read-only ones give its
 * identifiers and a WPF brush for the simulator.
 */
using System.Windows.Media;

using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;

namespace Alrano.CenCom.Sapphire.ViewModel
{
    public interface IOutputViewModel
    {
        byte BitmapIndex { get; }
        CruiseMode CruiseMode { get; set; }
        byte DeviceId { get; }
        CoreFlashPattern FlashPattern { get; set; }
        bool IsChecked { get; set; }
        PatternLampState LampState { get; set; }
        /// <summary>
        /// Takes a FlashPatternId, while GetMaxOnTimeLowPowerDutyCycle takes no argument; both
        /// return a byte.
        /// </summary>
        byte GetPotentialMaxOnTimLowPowerDutyCycle(FlashPatternId futureFlashPatternId);
        byte GetMaxOnTimeLowPowerDutyCycle();
        OutputType OutputType { get; set; }
        PowerMode PowerMode { get; set; }
        SolidColorBrush SimulatorBrush { get; }
        void ThrowAllOnPropertyChanged();
    }
}
