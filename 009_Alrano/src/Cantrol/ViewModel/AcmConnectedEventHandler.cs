/*
 * Delegate for connection events, carrying an ArmIdentifier and an initialization flag.
 */
using Alrano.IO.Enums;

namespace Alrano.Cantrol.ViewModel
{
	public delegate void AcmConnectedEventHandler(ArmIdentifier id, bool initializing);
}
