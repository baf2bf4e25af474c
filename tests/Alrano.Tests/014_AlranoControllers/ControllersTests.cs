using System;
using System.Linq;
using Alrano.CanTables;
using Alrano.Controllers;
using Alrano.IO.Enums;
using Alrano.Utilities.ExtensionMethods;
using Xunit;

namespace Alrano.Tests.AlranoControllers
{
    /// <summary>
    /// The controllers themselves hold a Lightbar, whose lightheads hold WPF colours, so they do not
    /// load under Mono; what loads is the assembler's and the factories' check of the table.
    /// </summary>
    public class ControllersTests
    {
        [Fact]
        public void FactoriesRefuseTheOtherProgramsConfigurationFile()
        {
            var cenComFile = new ConfigurationTable<CenComGuiTable>(new ConfigurationTable<CenComGuiTable>().Bytes(ByteOrder.LittleEndian).ToArray());
            var cantrolFile = new ConfigurationTable<CantrolGuiTable>(EmptyCantrolFile());

            Assert.Throws<ArgumentException>(() => CoreControllerAssembler.AssembleCoreController(new CantrolControllerFactory(ArmIdentifier.Cantrol4Gen3, ControlHeadIdentifier.LargeThreeButton, false, ExtraInputsIdentifier.None, 0), cenComFile));
            Assert.Throws<ArgumentException>(() => CoreControllerAssembler.AssembleCoreController(new CenComControllerFactory(ControlHeadIdentifier.LargeThreeButton, false), cantrolFile));
            Assert.Throws<ArgumentNullException>(() => CoreControllerAssembler.AssembleCoreController<CenComGuiTable>(new CenComControllerFactory(ControlHeadIdentifier.LargeThreeButton, false), null));
        }

        static byte[] EmptyCantrolFile()
        {
            var table = new ConfigurationTable<CantrolGuiTable>();
            table.GuiTable.CustomerInfoBytes.AddRange(new byte[113]);
            return table.Bytes(ByteOrder.LittleEndian).ToArray();
        }
    }
}
