/*
 * Contract for a flash pattern's lamp count, operating mode and location.
 */
using Alrano.Utilities.Enums;

namespace Alrano.CanCom.FlashPattern {
	public interface ITAFlashPattern {
		int LampCount { get; set; }
		TAOperatingMode Operation { get; set; }
		TALocation Location { get; set; }
	}
}
