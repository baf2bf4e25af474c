/*
 * Pairs an accessory id with a device id to build display text. Description joins the id's
 * description with a module suffix that only the two rear inner edge accessories get, while
 * ToString returns the id's description alone.
 */
using System.Globalization;
using Alrano.IO.Enums;
using Alrano.WPF;

namespace Alrano.Cantrol.Model
{
	#region AccessoryItemHelper

	public class AccessoryItemHelper
	{
		#region Properties

		public byte[] Bytes
		{
			get;
			set;
		}

		public AccessoryId Id
		{
			get;
			set;
		}

		public string Description
		{
			get
			{
				string temp = string.Format(CultureInfo.InvariantCulture,
						"{0}{1}",
						Id.GetDescription(),
						GetDeviceIdDescription());
				return temp;

			}
		}

		private string GetDeviceIdDescription()
		{
			switch (Id)
			{
				case AccessoryId.DualPortRearInnerEdge:
				case AccessoryId.FullPortRearInnerEdge:
					// Any device id other than Group2 gives Module 1, so DualPortRearInnerEdge on
					// Group2 reads as the id description followed by ", Module 2".
					if (DeviceId != DeviceId.Group2)
					{
						return ", Module 1";
					}
					return ", Module 2";
				default:
					break;
			}
			return string.Empty;
		}

		public DeviceId DeviceId
		{
			get;
			set;
		}

		#endregion

		#region Constructors

		public AccessoryItemHelper(AccessoryId accessoryId, DeviceId deviceId)
		{
			Id = accessoryId;
			DeviceId = deviceId;
		}

		#endregion

		#region Methods

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, Id.GetDescription());
		}

		#endregion
	}

	#endregion
}
