/*
 * Describes one vehicle: its identity, baud codes and timeouts, and the CAN signals, state lists,
 * functions and trip point lists that belong to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Alrano.IO.Input;

namespace Alrano.CanModule.Models
{
	public class Vehicle
	{
		#region Properties

		public int							AlranoId { get; set; }

		public Guid							Uuid { get; set; }

		public string						Make { get; set; }

		public string						Model { get; set; }

		public int							Year { get; set; }

		public string						Engine { get; set; }

		public byte							BaudCode0 { get; set; }

		public byte							BaudCode1 { get; set; }

		public ushort						ConnectionTimeout { get; set; }
		
		public ushort						BytecodeExecutionLimit { get; set; }

		public Collection<CanSignal>		CanSignals { get; set; }

		public Collection<StateList>		StateLists { get; set; }

		public Collection<CanFunction>		Functions { get; set; }

		public Collection<TripPointList>	TripPointLists { get; set; }

		public string						DisplayName {
			// Joins Make, Model, Year and Engine with ", " and drops null or blank parts. Year
			// always appears, so Make "A", an empty Model, Year 0 and a null Engine give "A, 0".
			get { return String.Join(", ", new List<String>()	{ Make, Model, Year.ToString(), Engine }
																.Where(i => !String.IsNullOrWhiteSpace(i)) ); } }

		#endregion Properties
	}
}
