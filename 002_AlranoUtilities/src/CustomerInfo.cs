/*
 * Holds the customer and order fields of one order and turns them into two outputs: a fixed-width
 * byte record and a labelled multi-line text. State is kept in step with StateIndex, which is an
 * index into the States list built in the constructor. The record lays the fields out at fixed
 * offsets, so any change to a width or to the field order moves every field after it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Alrano.Utilities
{
	public class CustomerInfo
	{
		#region Constructor
		public CustomerInfo()
		{
			// States must exist before StateIndex is assigned, because the setter reads it through
			// GetState.
			States = InitializeStatesCollection();
		}
		#endregion //Constructor

		#region Private Variables ---------------------------------------------------------------------------
		int _stateIndex;
		/// <summary>
		/// "MM/dd/yyyy" is exactly 10 characters, which matches the width the byte record gives the
		/// order date.
		/// </summary>
		string _orderDate = DateTime.Now.Date.ToString("MM/dd/yyyy");
		string _phoneNumber = "555-555-0100";

		#endregion //Private Variables

		#region Properties ---------------------------------------------------------------------------

		public string Address1 { get; set; }
		public string Address2 { get; set; }
		public string City { get; set; }
		public string ContactPerson { get; set; }
		public string CustomerName { get; set; }      
		public string OrderDate
		{
			get { return _orderDate; }
			set { _orderDate = value; }
		}       
		public string PhoneNumber
		{
			get { return _phoneNumber; }
			set { _phoneNumber = value; }
		}
		public string PhoneNumberExtension { get; set; }    
		public string ProjectName { get; set; }  
		public string PurchaseOrder { get; set; } 
		public string State { get; set; } 
		public int StateIndex
		{
			get { return _stateIndex; }
			// Every assignment also rewrites State, so -1 clears it to "" and an index past the
			// list throws.
			set
			{
				_stateIndex = value;
				State = GetState(StateIndex);
			}
		}  
		public ObservableCollection<string> States { get; set; } 
		public string ZipCode { get; set; }       
		#endregion //Properties

		#region Methods ---------------------------------------------------------------------------
		/// <summary>
		/// The record is 215 characters: order date 10, then six fields of 25 each (ending at 160),
		/// zip 10 (170), phone 12 (182), extension 6 (188), contact 25 (213) and state 2. A null
		/// field becomes blanks of its width.
		/// </summary>
		public List<Byte> GetGuiCustomerInfoBytes()
		{
			var sb = new System.Text.StringBuilder();
			var customerInfoByteList = new List<Byte>();

			if (OrderDate != null)
			{
				// PadRight only pads and never cuts, so a value longer than its width pushes every
				// later field to the right.
				sb.Append(OrderDate.PadRight(10));
			}
			else
			{
				sb.Append(string.Empty.PadRight(10));
			}

			if (ProjectName != null)
			{
				sb.Append(ProjectName.PadRight(25));
			}
			else
			{
				sb.Append(string.Empty.PadRight(25));
			}

			if (PurchaseOrder != null)
			{
				sb.Append(PurchaseOrder.PadRight(25));
			}
			else
			{
				sb.Append(string.Empty.PadRight(25));
			}

			if (CustomerName != null)
			{
				sb.Append(CustomerName.PadRight(25));
			}
			else
			{
				sb.Append(string.Empty.PadRight(25));
			}

			if (Address1 != null)
			{
				sb.Append(Address1.PadRight(25));
			}
			else
			{
				sb.Append(string.Empty.PadRight(25));
			}

			if (Address2 != null)
			{
				sb.Append(Address2.PadRight(25));
			}
			else
			{
				sb.Append(string.Empty.PadRight(25));
			}

			if (City != null)
			{
				sb.Append(City.PadRight(25));
			}
			else
			{
				sb.Append(string.Empty.PadRight(25));
			}

			if (ZipCode != null)
			{
				sb.Append(ZipCode.PadRight(10));
			}
			else
			{
				sb.Append(string.Empty.PadRight(10));
			}

			if (PhoneNumber != null)
			{
				sb.Append(PhoneNumber.PadRight(12));
			}
			else
			{
				sb.Append(string.Empty.PadRight(12));
			}

			if (PhoneNumberExtension != null)
			{
				sb.Append(PhoneNumberExtension.PadRight(6));
			}
			else
			{
				sb.Append(string.Empty.PadRight(6));
			}

			if (ContactPerson != null)
			{
				sb.Append(ContactPerson.PadRight(25));
			}
			else
			{
				sb.Append(string.Empty.PadRight(25));
			}

			// A State longer than two characters makes the record longer than 215.
			if (State != null)
			{
				sb.Append(State.PadRight(2));
			}
			else
			{
				sb.Append(string.Empty.PadRight(2));
			}

			// Each char keeps only its low 8 bits, so characters above 255 lose their high byte.
			foreach (var c in sb.ToString())
			{
				customerInfoByteList.Add((byte)c);
			}
			
			return customerInfoByteList;
		}

		/// <summary>
		/// -1 is the value GetStateIndex returns for an unknown state, so setting StateIndex from
		/// it yields "".
		/// </summary>
		public string GetState(int index)
		{
			if (index != -1)
			{
				return States[index];
			}
			return string.Empty;
		}

		/// <summary>
		/// This returns -1 when the abbreviation is not in the list, including for null.
		/// </summary>
		public int GetStateIndex(string state)
		{
			return States.IndexOf(state);
		}

		ObservableCollection<string> InitializeStatesCollection()
		{
			// Index 0 is an empty entry, so both index 0 and -1 leave State as "".
			var stateList = new[]
								  {
									  "",
									  "AK",
									  "AL",
									  "AR",
									  "AS",
									  "AZ",
									  "CA",
									  "CO",
									  "CT",
									  "DE",
									  "FL",
									  "GA",
									  "HI",
									  "IA",
									  "ID",
									  "IL",
									  "IN",
									  "KS",
									  "KY",
									  "LA",
									  "MA",
									  "MD",
									  "ME",
									  "MI",
									  "MN",
									  "MO",
									  "MS",
									  "MT",
									  "ND",
									  "NE",
									  "NH",
									  "NJ",
									  "NM",
									  "NV",
									  "NY",
									  "OK",
									  "OH",
									  "OR",
									  "PA",
									  "RI",
									  "SD",
									  "SC",
									  "TN",
									  "TX",
									  "UT",
									  "VA",
									  "VT",
									  "WA",
									  "WI",
									  "WV",
									  "WY"
								  };
			return new ObservableCollection<string>(stateList);
		}

		/// <summary>
		/// Each line is a resource label followed by the value, and null values show as nothing
		/// after the label.
		/// </summary>
		public string PrintFormatCustomerInfo
		{
			get
			{
				var sb = new System.Text.StringBuilder();
				sb.AppendLine(Utilities.Properties.Resources.orderDate + OrderDate);
				sb.AppendLine(Utilities.Properties.Resources.projectName + ProjectName);
				sb.AppendLine(Utilities.Properties.Resources.poNumber + PurchaseOrder);
				sb.AppendLine(Utilities.Properties.Resources.customerName + CustomerName);
				sb.AppendLine(Utilities.Properties.Resources.address1 + Address1);
				sb.AppendLine(Utilities.Properties.Resources.address2 + Address2);
				sb.AppendLine(Utilities.Properties.Resources.city + City);
				sb.AppendLine(Utilities.Properties.Resources.state + State);
				sb.AppendLine(Utilities.Properties.Resources.zipCod + ZipCode);
				sb.AppendLine(Utilities.Properties.Resources.contactPerson + ContactPerson);
				sb.AppendLine(Utilities.Properties.Resources.phoneNumber + PhoneNumber + Utilities.Properties.Resources.phoneExt + PhoneNumberExtension);

				return sb.ToString();
			}
		}
		#endregion Methods ---------------------------------------------------------------------------
	}
}
