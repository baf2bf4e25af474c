/*
 * Defines one WPF routed UI command for creating a new arm, built once in the static constructor
 * with resource text and a Windows+C key gesture.
 */
using System.Windows.Input;
using Alrano.CanCom.Properties;

namespace Alrano.CanCom.AmplifierIOModule
{
	public sealed class ArmCommands
	{
		static ArmCommands()
		{
			InputGestureCollection inputs = new InputGestureCollection();
			inputs.Add(new KeyGesture(Key.C, ModifierKeys.Windows));

			CreateNewArmCommand = new RoutedUICommand(
				Resources.createNewArm,
				"CreateNewArm",
				typeof(ArmCommands),
				inputs);
		}

		private ArmCommands(){}

		public static RoutedUICommand CreateNewArmCommand { get; set; }
	}
}
