/*
 * Supplies the three dual-port light types as a collection; each read builds a new Collection, so
 * a caller that changes it leaves later reads unaffected.
 */
using Alrano.IO.Enums;
using System.Collections.ObjectModel;

namespace Alrano.Cantrol.StaticHelper
{
	#region LightheadStaticHelper

	public static class LightheadStaticHelper
	{
		#region Properties

		public static Collection<LightType> DualPortLightTypeCollection
		{
			get
			{
				return new Collection<LightType>()
				{
					LightType.DualPortColorChange,
					LightType.DualPortDualColor,
					LightType.DualPortPrimaryColor,
				};
			}
		}

		#endregion
	}

	#endregion
}
