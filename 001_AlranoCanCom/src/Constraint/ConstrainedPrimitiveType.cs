/*
 * Wraps one value of any type with a display name, a constraint and a parent label, and raises
 * PropertyChanged each time the value is set so bound views refresh. Clone makes a new wrapper
 * with the same name, the same value (shared rather than copied when PrimitiveType is a reference
 * type) and a cloned constraint.
 */
using System;
using System.ComponentModel;

namespace Alrano.CanCom.Constraint
{
    public class ConstrainedPrimitiveType<PrimitiveType> : IConstrained, INotifyPropertyChanged,ICloneable
    {
        public ConstrainedPrimitiveType(string propertyName)
        {
            Constraint = new CoreConstraint();
            PropertyName = propertyName;
        }
        private PrimitiveType _property;
        public PrimitiveType Property
        {
            get { return _property; }
            set
            {
                _property = value;
                // The event fires on every set, even when the new value equals the old one.
                OnPropertyChanged("Property");
            }
        }

        public string PropertyName
        {
            get; set;
        }

        public IConstraint Constraint { get; set; }

        public string ParentLabel { get; set; }

        public override string ToString()
        {
            // Lists and combo boxes that show this object display PropertyName rather than the
            // type name.
            return PropertyName;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propName)
        {
            // The null check avoids a NullReferenceException when nothing has subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));

            }
        }
        #endregion

        #region ICloneable Members

        public object Clone()
        {
            return new ConstrainedPrimitiveType<PrimitiveType>(this.PropertyName)
           {
               Property = Property,
               Constraint = this.Constraint.Clone() as CoreConstraint
           };
        }

        #endregion
    }

}
