/*
 * Holds a named, observable list of TellarelInstruction objects. Setting the name raises a change
 * notification, and the total byte count of all instruction fields is computed on demand. Cloning
 * copies every instruction, so a copy can be edited without changing the original group.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Alrano.Utilities;
using Alrano.Utilities.Fields;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.CanCom.Instructions
{
    [DebuggerDisplay("{Name}")]
    public class InstructionGroup : NotifyingObject, ICloneable
    {
        public InstructionGroup()
        {
            Instructions = new ObservableCollection<TellarelInstruction>();
        }

        /// <summary>
        /// The setter is internal so that Clone can give a copy its own collection.
        /// </summary>
        public ObservableCollection<TellarelInstruction> Instructions { get; internal set; }

        string _name = string.Empty;
        public string Name
        {
            get { return _name; }
            set
            {
                // A notification is raised even when the new value equals the old one.
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        public int BytesCount
        {
            get
            {
                // The count is summed over the CumulativeBytes result for each instruction's
                // Fields, and an empty group gives 0.
                int count = 0;
                foreach (TellarelInstruction i in Instructions)
                    count += FieldFunctions.CumulativeBytes(i.Fields).Count;
                return count;
            }
        }

        public object Clone()
        {
            // MemberwiseClone copies the Instructions reference, so without the next line both
            // groups would share one collection.
            InstructionGroup result = MemberwiseClone() as InstructionGroup;
            result.Instructions = new ObservableCollection<TellarelInstruction>();
            // Each instruction is cloned in turn, and a clone that is not a TellarelInstruction is
            // added as null because of the 'as' cast.
            Instructions.ForEach(i => result.Instructions.Add(i.Clone() as TellarelInstruction));
            return result;
        } //Clone
    } //InstructionGroup
}
