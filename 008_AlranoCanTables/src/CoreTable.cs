using Alrano.CanTables.Headers;
using Alrano.IO.Enums;
using Alrano.WPF;

namespace Alrano.CanTables
{
}
