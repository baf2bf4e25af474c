using System.Collections.ObjectModel;
using System.Windows.Controls;
using Alrano.CanCom.Output.Enums;

namespace Alrano.CanCom.Output
{
    /// <summary>
    /// Represents an output host which collects all of the outputs for a specific output type.
    /// </summary>
    public class OutputHost : IOutputHost
    {
        public OutputHostType HostType { get; set; }

        public Image Image { get; private set; }

        /// <summary>
        /// Gets or sets a list of the different output models available to the hosts.
        /// </summary>
        /// <value>
        /// The output model.
        /// </value>
        public ObservableCollection<CoreOutput> Outputs { get; private set; }

        public OutputHost()
        {
            Outputs = new ObservableCollection<CoreOutput>();
        }

        /// <summary>
        /// The given collection is used as it stands, so the host and the caller share the same
        /// instance.
        /// </summary>
        public OutputHost(ObservableCollection<CoreOutput> outputs)
        {
            Outputs = outputs;
        }

        public override string ToString()
        {
            // An enum value's ToString is never empty, so this branch does not run in practice and
            // the switch decides the name.
            if (string.IsNullOrEmpty(HostType.ToString()))
            {
                return base.ToString();
            }

            switch (HostType)
            {
                case OutputHostType.LedOutput1To16:
                    return "LED (1-16) + LC Aux 1,2,3";

                case OutputHostType.LedOutput17To32:
                    return "LED (17-32)";

                case OutputHostType.TAOutputs:
                    return "Traffic Advisor";

                case OutputHostType.HighCurrentOutputs:
                    return "High Current Outputs";

                default:
                    return base.ToString();
            }
        }
    }
}
