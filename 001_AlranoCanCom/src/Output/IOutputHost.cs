/*
 * Contract for anything exposing a read-only observable collection of CoreOutput items.
 */
using Alrano.Utilities;
using System.Collections.ObjectModel;
using Alrano.Infrastructure;

namespace Alrano.CanCom.Output
{
    public interface IOutputHost
    {
        ObservableCollection<CoreOutput> Outputs { get; }
    }
}
