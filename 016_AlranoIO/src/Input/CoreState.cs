/*
 * One input state: an index, a display name and an ordered list of instructions that can be
 * flattened into bytes. InstructionBytes joins the bytes of each instruction in order and appends
 * a terminator only when at least one byte was produced. Clone deep-copies the instructions.
 */
using System;
using System.Collections.ObjectModel;
using Alrano.IO.Instructions;
using Alrano.IO.Properties;
using Alrano.WPF;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.IO.Input
{
    public class CoreState : ICloneable
    {
		public int Index { get; set; }

		public Collection<byte> InstructionBytes
		{
			get
			{
				var bytes = new Collection<byte>();

				if (Instructions == null)
				{
					return new Collection<byte>(bytes);
				}

				foreach (InstructionBase instruction in Instructions)
				{
					bytes.AddRange(instruction.Bytes());
				}

				// An empty instruction list yields no bytes at all, not a lone terminator.
				if (bytes.Count > 0)
				{
					bytes.AddRange(new TerminatorInstruction().Bytes());
				}

				return bytes;
			}
		}

		/// <summary>
		/// A list of instructions for this input state.  
		/// </summary>
		public Collection<InstructionBase> Instructions { get; private set; }

		public string Name { get; set; }

		public CoreState(int index)
        {
            // The index must fit a byte, 0..255. Anything else throws before any field is set.
            if ((index < 0) || (index > 255))
            {
                throw new ArgumentException(Strings.StateIndexOutOfRange, Strings.IndexParameter);
            }
			
            Index = index;
            Instructions = new Collection<InstructionBase>();
			// State 0 is named OFF. The others get the Press text with the index appended.
			Name = index == 0 ? Strings.OFF : Strings.Press + index;

		}

		public override string ToString()
		{
			if (!string.IsNullOrEmpty(Name))
			{
				return Name;
			}

			return this.GetType().ToString();
		}

		public object Clone()
		{
			// Going through the constructor runs the index check and sets the default name, which
			// the source's name then overwrites.
			CoreState analogState = new CoreState(Index)
			{
				Name = Name
			};

			foreach (InstructionBase instruction in Instructions)
			{
				analogState.Instructions.Add(instruction.Clone() as InstructionBase);
			}

			return analogState;
		}
	}
}
