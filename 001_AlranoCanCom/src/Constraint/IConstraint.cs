/*
 * Contract for a cloneable node in a constraint tree, with parent and child links, adding,
 * removing, and moves among siblings and levels.
 */
using Alrano.Utilities;
using System.Collections.ObjectModel;

namespace Alrano.CanCom.Constraint
{
    public interface IConstraint : System.ICloneable
    {
        ObservableCollection<IConstraint> Children { get; set; }
        IConstraint Parent { get; set; }

        void Add(IConstraint constraint);
        void Remove();
        void MoveUp();
        void MoveDown();
        void MoveIn();
        void MoveOut();
    }
}
