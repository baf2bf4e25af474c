using System.Collections.ObjectModel;
using System.Globalization;
using Alrano.IO.Instructions;

namespace Alrano.IO.Input
{
    /// <summary>
    /// This class represents a Input -- State relationship.
    /// Input: SPEED / b1101
    /// State: SPEED >> HIGH     / b00000001
    /// </summary>
    public class CoreFindReference
    {
        /// <summary>
        /// Gets or sets the input.
        /// </summary>
        public CoreInput Input { get; set; }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        public CoreState State { get; set; }

        /// <summary>
        /// Gets or sets the instructions.
        /// </summary>
        public Collection<InstructionDisplayHelper> InstructionDisplayHelpers { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CoreFindReference"/> class.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="state">The state.</param>
        public CoreFindReference(CoreInput input, CoreState state)
        {
            Input = input;
            State = state;
            // Starts with an empty list, so callers can add helpers without a null check.
            InstructionDisplayHelpers = new Collection<InstructionDisplayHelper>();
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>The core find reference.</returns>
        public override string ToString()
        {
            // Uses the current culture and throws if Input or State is null.
            return string.Format(CultureInfo.CurrentCulture, "{0} >> {1}", Input.Name, State.Name);
        }
    }
}
