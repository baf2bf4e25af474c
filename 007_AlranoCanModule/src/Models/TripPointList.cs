/*
 * Pairs a name with a collection of trip points.
 */
using System;
using System.Collections.ObjectModel;

namespace Alrano.CanModule.Models
{
    public class TripPointList
	{
		#region Properties

		public String						Name { get; set; }

		public Collection<TripPoint>		TripPoints { get; set; }

		#endregion Properties
	}
}
