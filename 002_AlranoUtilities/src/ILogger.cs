/*
 * Logger contract for writing messages and errors, plus current and maximum values.
 */
namespace Alrano.Utilities {
	public interface ILogger {
		double MaximumValue { get; set; }
		double CurrentValue { get; set; }

		void WriteMessageToLog(string message);
		void WriteErrorToLog(string message);
	}
}
