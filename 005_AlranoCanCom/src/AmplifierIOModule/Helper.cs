/*
 * Pairs a constraint with the constrained object whose children contain it.
 */
using Alrano.CanCom.Constraint;

namespace Alrano.CanCom.AmplifierIOModule {
    public class Helper {
        public IConstrained Constrained { get; set; }
        public IConstraint Constraint { get; set; }
    }
}
