using System;

namespace Alrano.Utilities.Undo
{
	/// <summary>
	/// Class to hold a collection of undo information to be added to the collection of
	/// undo information.
	/// </summary>
	public class DataHolder
	{

		#region Members
		/// <summary>
		/// Each constructor fills only its own subset of these fields; the rest stay null until set
		/// through an accessor.
		/// </summary>
		private Object m_Data;
		private Object m_DataType;
		private String m_Name;
		private Object m_Location;
		#endregion

		#region Accessor methods
		public Object Data
		{
			get
			{
				return m_Data;
			}

			set
			{
				m_Data = value;
			}
		}

		public Object DataType
		{
			get
			{
				return m_DataType;
			}

			set
			{
				m_DataType = value;
			}
		}

		public String Name
		{
			get
			{
				return m_Name;
			}

			set
			{
				m_Name = value;
			}
		}

		public object Location
		{
			get
			{
				return m_Location;
			}

			set
			{
				m_Location = value;
			}
		}
		#endregion

		#region Constructor

		/// <summary>
		/// Data Undo constructor
		/// Used when a command is not yet defined
		/// </summary>
		/// <param name="data">Old data</param>
		/// <param name="name">Name of the data being undone</param>
		public DataHolder(Object data, String name)
		{
			m_Data = data;
			m_Name = name;
		}

		/// <summary>
		/// Data Undo constructor
		/// </summary>
		/// <param name="data">Old data</param>
		/// <param name="dataType">data type of data being updated</param>
		/// <param name="name">Name of the data being undone</param>
		public DataHolder(Object data, Object dataType, String name)
		{
			// Only this constructor sets DataType. The other two leave it null.
			m_Data = data;
			m_DataType = dataType;
			m_Name = name;
		}

		/// <summary>
		/// Constructor for the undo data holder
		/// </summary>
		/// <param name="data">Old data</param>
		/// <param name="name">Name of the data being undone</param>
		/// <param name="location">Location where the data is (whole string, or index number inside the string)</param>
		public DataHolder(Object data, String name, Object location)
		{
			m_Data = data;
			m_Name = name;
			// Location is either the whole string or an index inside it. Its runtime type varies,
			// so readers must check it.
			m_Location = location;
		}

		#endregion
	}
}
