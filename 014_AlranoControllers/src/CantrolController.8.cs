using Alrano.CanTables;
using Alrano.IO;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.IO.Output;
using Alrano.IO.Siren;

namespace Alrano.Controllers
{
    public partial class CantrolController : CoreController
    {
    }
}
