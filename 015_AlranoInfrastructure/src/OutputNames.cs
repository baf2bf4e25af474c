/*
 * Flattens the static Names collection into bytes, giving each name a 16-character slot, and
 * offers a lazily created shared instance. Names must be set before GetOutputNamesBytes runs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace Alrano.Infrastructure
{
	public class OutputNames
	{
		#region Properties
		private static OutputNames namesInstance = null;

		public OutputNames()
		{
		}

		///<summary>
		///Gets Instance
		///</summary>	
		public static OutputNames Instance
		{
			get
			{
				if ( namesInstance == null )
				{
					namesInstance = new OutputNames();
				}
				return namesInstance;
			}
		}

		///<summary>
		///Gets or sets Names
		///</summary>	
		public static ObservableCollection<string> Names { get; set; }

		#endregion

		#region Members

		///<summary>
		///Gets OutputBytes
		///</summary>	
		public static List<byte> GetOutputNamesBytes()
		{
			List<byte> StuffBytes = new List<byte>();
			StringBuilder buildStuffBytes = new StringBuilder();

			foreach ( string StuffCharacter in Names )
			{
				if ( StuffCharacter != null )
				{
					// PadRight only adds spaces, so "AB" becomes "AB" plus 14 spaces, and a name
					// longer than 16 characters keeps its full length.
					buildStuffBytes.Append( StuffCharacter.PadRight( 16 ) );
				}
				else
				{
					// A null entry still takes a full slot of 16 spaces.
					buildStuffBytes.Append( string.Empty.PadRight( 16 ) );
				}
			}

			foreach ( char StuffCharacter in buildStuffBytes.ToString() )
			{
				// The cast keeps only the low 8 bits of each UTF-16 character.
				StuffBytes.Add( ( byte ) StuffCharacter );
			}
			return StuffBytes;
		}

		#endregion
	}
}
