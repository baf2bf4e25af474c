using System.Collections.ObjectModel;

namespace Alrano.IO.Output
{
    /// <summary>
    /// Static class that serves as the central spot for controling how bar types are mapped to ports
    /// </summary>
    public static partial class BarMapping
    {
        // Field for mapping out the bars to ports in groups
        static public Collection<PortMappingGroup> MappingGroups;
    }
}
