/*
 * Holds a name, a physical id byte and a priority byte, and formats them as a one-line label
 * through ToString.
 */
using System.Globalization;

namespace Alrano.Cantrol.Model
{
	public class PriorityItem
	{
		#region Constructors

		public PriorityItem( string name, byte physicalId, byte priority )
		{ 
			Name = name;
			PhysicalId = physicalId;
			Priority = priority;
		}

		#endregion

		#region Public Properties

		public string Name
		{
			get;
			set;
		}

		public byte PhysicalId
		{
			get;
			set;
		}

		public byte Priority
		{
			get;
			set;
		}

		#endregion

		#region Overridden Methods

		public override string ToString()
		{
			// A null or empty name falls back to the type's full name.
			if( string.IsNullOrEmpty( Name ) )
				return GetType().ToString();

			// Example: id 10, name "Front", priority 3 gives "[0x0A] | Front | Priority:3".
			return string.Format( CultureInfo.InvariantCulture, "[0x{0}] | {1} | Priority:{2}", PhysicalId.ToString( "X2", CultureInfo.InvariantCulture ), Name, (int) Priority );
		}

		#endregion
	}
}
