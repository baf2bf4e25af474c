/*
 * Contract for an output's view model, exposing its flash pattern, rule flags, power and cruise
 * modes, Left/Top position and a simulator brush.
 */
using System.Windows.Media;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;

namespace Alrano.Cantrol.Interfaces
{
	public interface IOutputViewModel
	{
		/// <summary>
		/// BitmapIndex and DeviceId have getters only, so callers cannot assign them through this
		/// interface.
		/// </summary>
		byte BitmapIndex { get; }
		CruiseMode CruiseMode { get; set; }
		byte DeviceId { get; }
		CoreFlashPattern FlashPattern { get; set; }
		bool FlashPatternOverrideIsChecked { get; set; }
		bool HasCruiseRule { get; set; }
		bool HasPatternRule { get; set; }
		bool HasPowerRule { get; set; }
		bool IsChecked { get; set; }
		PatternLampState LampState { get; set; }
		int Left { get; set; }
		/// <summary>
		/// Unlike the parameterless GetMaxOnTimeLowPowerDutyCycle, this variant takes a
		/// FlashPatternId to evaluate.
		/// </summary>
		byte GetPotentialMaxOnTimeLowPowerDutyCycle(FlashPatternId futureFlashPatternId);
		byte GetMaxOnTimeLowPowerDutyCycle();
		OutputType OutputType { get; set; }
		PowerMode PowerMode { get; set; }
		string RuleDescription { get; }
		SolidColorBrush SimulatorBrush { get; }
		void ThrowAllOnPropertyChanged();
		int Top { get; set; }
		bool IsEnabled { get; set; }
	}
}
