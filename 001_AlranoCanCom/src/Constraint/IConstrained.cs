/*
 * Contract for an object that holds a constraint and a parent label and raises property-change
 * notifications.
 */
using Alrano.Utilities;
using System.ComponentModel;

namespace Alrano.CanCom.Constraint
{
    public interface IConstrained : INotifyPropertyChanged
    {
        IConstraint Constraint
        {
            get;
            set;
        }

        string ParentLabel
        {
            get;
            set;
        }
    }
}
