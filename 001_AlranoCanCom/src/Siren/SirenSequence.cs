using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using Alrano.CanCom.Constraint;

namespace Alrano.CanCom.Siren
{
    
    /// <summary>
    /// Represents the logic necessary to produce all of the tones of a particular siren.
    /// </summary>
    public class SirenSequence : ICloneable, IConstrained, INotifyPropertyChanged
    {
        /// <summary>
        /// Instantiates a new instance of a siren sequence.
        /// </summary>
        public SirenSequence()
        {
            // Categories, Compliances, Countries and UniqueIndex stay null until they are
            // assigned.
            Sequence = new ObservableCollection<SirenTone>();
            Constraint = new CoreConstraint();
        }

        /// <summary>
        /// Sets or Gets the categories that this sirens tones fall under. Specified through siren configuration file.
        /// </summary>
        public ObservableCollection<string> Categories { get; internal set; }

        /// <summary>
        /// Sets or Gets the compliances that this sirens tones fall under. Specified through siren configuration file.
        /// </summary>
        public ObservableCollection<string> Compliances { get; internal set; }

        /// <summary>
        /// Sets or Gets the countries that this sirens tones fall under. Specified through siren configuration file.
        /// </summary>
        public ObservableCollection<string> Countries { get; internal set; }

        /// <summary>
        /// The name of this siren
        /// </summary>
        public string Name { get; set; }

        private bool _playAsOverrideTone;

        /// <summary>
        /// Sets or Gets if the tone should be played as an override tone.
        /// </summary>
        public bool PlayAsOverrideTone
        {
            get { return _playAsOverrideTone; }
            set
            {
                _playAsOverrideTone = value;
                OnPropertyChanged("PlayAsOverrideTone");
            }
        }

        /// <summary>
        /// Sets or Gets the sequence of sirens modulations and the cycle count that they will be played for.
        /// </summary>
        public ObservableCollection<SirenTone> Sequence { get; internal set; }

        /// <summary>
        /// Sets or Gets the indexes unique to this siren sequence.
        /// </summary>
        public ObservableCollection<byte> UniqueIndex { get; internal set; }


        /// <summary>
        /// Sets or Gets the wav file path for this siren sequence.
        /// </summary>
        public string WavFileName { get; set; }

        /// <summary>
        /// For preloaded sequences otherwise null
        /// </summary>
        public Stream WavFileStream { get; set; }

        public override string ToString()
        {
            // When there is no name, the type name is shown instead.
            return string.IsNullOrEmpty(Name) ? base.ToString() : Name;
        }

        public object Clone()
        {
            // Categories, Countries, Sequence, UniqueIndex and the stream are shared with the
            // original, so changing one collection affects both objects. Only Constraint is
            // cloned. Compliances, PlayAsOverrideTone and ParentLabel are not carried over to the
            // copy.
            return new SirenSequence
                       {
                           Name = Name,
                           Categories = Categories,
                           Countries = Countries,
                           Sequence = Sequence,
                           UniqueIndex = UniqueIndex,
                           WavFileName = WavFileName,
                           WavFileStream = WavFileStream,
                           Constraint = Constraint.Clone() as IConstraint
                       };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private IConstraint _constraint;

        /// <summary>
        /// Only properties routed through this helper notify bindings. Name, WavFileName and the
        /// collections do not raise PropertyChanged.
        /// </summary>
        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        #region Implementation of IConstrained

        public IConstraint Constraint
        {
            get { return _constraint; }
            set
            {
                _constraint = value;
                OnPropertyChanged("Constraint");
            }
        }

        #endregion

        private string _parentLabel;

        /// <summary>
        /// Sets or Gets the label of the parent of this tone.
        /// </summary>
        public string ParentLabel
        {
            get { return _parentLabel; }
            set
            {
                _parentLabel = value;
                OnPropertyChanged("ParentLabel");
            }
        }
    }
}
