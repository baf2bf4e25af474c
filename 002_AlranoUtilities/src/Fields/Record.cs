using System;
using System.Collections.ObjectModel;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.Utilities.Fields
{
    /// <summary>
    /// A named run of fields, sent as the fields' bytes in order. Clones get their own copies of
    /// the fields, so a prototype is never changed through its clone.
    /// </summary>
    public class Record : NotifyingObject, ICloneable
    {
        public string Name { get; set; }

        public ObservableCollection<Field> Fields { get; set; }

        public Record()
        {
            Fields = new ObservableCollection<Field>();
        }

        public object Clone()
        {
            var record = (Record)MemberwiseClone();
            record.Fields = new ObservableCollection<Field>();
            Fields.ForEach(i => record.Fields.Add(i.Clone() as Field));
            return record;
        }
    }
}
