using Alrano.CanTables;
using Alrano.CanTables.Common;
using Alrano.IO;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.IO.Output;
using Alrano.IO.Siren;
using Alrano.WPF.Common;

namespace Alrano.Controllers
{
    public partial class CantrolController : CoreController
    {
    }
}
