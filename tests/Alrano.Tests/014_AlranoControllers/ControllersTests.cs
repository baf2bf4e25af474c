/*
 * Builds core controllers through CoreControllerAssembler from a Cantrol or CenCom factory,
 * optionally with a configuration table, then edits and reads them the way the program views do:
 * copying, searching and clearing inputs, building the flash pattern table and adding siren macro
 * references. NewCantrolController gives each test its own controller, so edits made in one test
 * never reach another. Word reads the two-byte little-endian fields that the flash-pattern test
 * uses to walk the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alrano.CanTables;
using Alrano.Controllers;
using Alrano.IO.Enums;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.Utilities.Checksums;
using Alrano.Utilities.ExtensionMethods;
using Xunit;

namespace Alrano.Tests.AlranoControllers
{
    /// <summary>
    /// The controllers hold a Lightbar, whose lightheads hold WPF colours: they load with the test-only
    /// PresentationCore stand-in.
    /// </summary>
    public class ControllersTests
    {
        [Fact]
        public void FactoriesRefuseTheOtherProgramsConfigurationFile()
        {
            // The CenCom file is an empty CenCom table that is serialized and parsed back. Each
            // factory below is then handed the other program's file.
            var cenComFile = new ConfigurationTable<CenComGuiTable>(new ConfigurationTable<CenComGuiTable>().Bytes(ByteOrder.LittleEndian).ToArray());
            var cantrolFile = new ConfigurationTable<CantrolGuiTable>(EmptyCantrolFile());

            // A Cantrol factory with a CenCom table, and then the reverse, must both throw
            // ArgumentException instead of assembling a controller.
            Assert.Throws<ArgumentException>(() => CoreControllerAssembler.AssembleCoreController(new CantrolControllerFactory(ArmIdentifier.Cantrol4Gen3, ControlHeadIdentifier.LargeThreeButton, false, ExtraInputsIdentifier.None, 0), cenComFile));
            Assert.Throws<ArgumentException>(() => CoreControllerAssembler.AssembleCoreController(new CenComControllerFactory(ControlHeadIdentifier.LargeThreeButton, false), cantrolFile));
            // The type argument is written out because a bare null gives the compiler nothing to
            // infer the table type from.
            Assert.Throws<ArgumentNullException>(() => CoreControllerAssembler.AssembleCoreController<CenComGuiTable>(new CenComControllerFactory(ControlHeadIdentifier.LargeThreeButton, false), null));
        }

        [Fact]
        public void PastedInputDrivesTheSameOutputsUntilItIsCleared()
        {
            var controller = NewCantrolController();
            // VirtualInput16 flashes core output 27 in each of its press states.
            var source = controller.Inputs[49];
            // Single() also checks that the press state holds exactly one pattern mask. The mask's
            // DeviceId is used later to search for output 27.
            var mask = source.States[1].Instructions.OfType<PatternMaskInstruction>().Single();

            // ProgramViewModel: copy it, paste it on Switch1 under the name the rename window gives.
            controller.CopyPasteInput(49, 0, "Takedown", "TD");
            var pasted = controller.Inputs[0];
            Assert.Equal("Takedown", pasted.Name);
            Assert.Equal(source.States.Count, pasted.States.Count);
            // The pasted state must hold its own mask object. If the two inputs shared one, an
            // edit or a clear on one input would also show in the other.
            Assert.NotSame(mask, pasted.States[1].Instructions.OfType<PatternMaskInstruction>().Single());

            // Find references on the output lists the states of both inputs.
            var references = controller.FindOutputReferences(mask.DeviceId, 27);
            // Distinct reduces the references of several states to one entry per input. The
            // expected order puts the pasted input at index 0 ahead of the source at index 49.
            Assert.Equal(new[] { pasted, source }, references.Select(reference => reference.Input).Distinct());
            // The name shown for a found reference is the Description of the output whose
            // BitmapIndex matches.
            Assert.Equal(controller.Outputs.Single(output => output.BitmapIndex == 27).Description, controller.GetFindReferencesElementName(mask.DeviceId, 27));

            // After the clear, Switch1 keeps two states, and no reference to output 27 is left
            // that belongs to it.
            controller.ClearInput(0, "Switch1", "SW1");
            Assert.Equal(2, pasted.States.Count);
            Assert.All(controller.FindOutputReferences(mask.DeviceId, 27), reference => Assert.Same(source, reference.Input));
        }

        [Fact]
        public void FlashPatternTableLeadsEachPatternToItsRootPatterns()
        {
            var controller = NewCantrolController();
            var mask = controller.Inputs[49].States[1].Instructions.OfType<PatternMaskInstruction>().Single();
            // A DoubleFlash75 mask on output 25 in Switch1's press state adds a third programmed
            // pattern after Off and On.
            controller.Inputs[0].States[1].UpdatePatternMaskInstruction(mask.DeviceId, 25, true, FlashPatternId.DoubleFlash75, 1, 0, mask.MaxOnTimeLowPowerDutyCycle);

            // Transfer (ShellWindow): the table of the programmed patterns, in the order their ids are given.
            var patterns = controller.GetProgrammedFlashPatternCollection();
            // As the asserts read the table, each pattern's step sequence is one root index byte
            // per root pattern, then a 0, then the loopback index, then the firmware name at one
            // byte per character.
            var table = controller.BuildFlashPatternTable(patterns);

            Assert.Equal(new List<FlashPatternId> { FlashPatternId.Off, FlashPatternId.On, FlashPatternId.DoubleFlash75 }, patterns.Select(pattern => pattern.Id));
            // The word at offset 4 is the table's own length. For example, a 300-byte table stores
            // 0x2C, 0x01 there.
            Assert.Equal(table.Count, Word(table, 4));
            Assert.Equal(Word(table, 2), CumulativeCrc16.CalculateCrc(table, 6));
            // The word at offset 10 gives where the root pointer list starts. Each entry in that
            // list is a word that points at one root pattern's flash bytes.
            int rootPointers = Word(table, 10);
            for (var i = 0; i < patterns.Count; i++)
            {
                // The word at offset 6 gives where the step pointer list starts, with one word per
                // pattern. If it were 12, pattern 2's pointer would sit at bytes 16–17.
                int step = Word(table, Word(table, 6) + 2 * i);
                foreach (var rootPattern in patterns[i].RootPatterns)
                {
                    // step++ moves to the next root index byte. A root index of 1 selects the word
                    // at rootPointers + 2.
                    int root = Word(table, rootPointers + 2 * table[step++]);
                    Assert.Equal(rootPattern.FlashBytes, table.Skip(root).Take(rootPattern.FlashBytes.Count));
                }
                Assert.Equal(0, table[step]);
                Assert.Equal(patterns[i].LoopbackIndex, table[step + 1]);
                // Each byte is cast straight to a char, so the name is compared as single-byte
                // characters.
                Assert.Equal(patterns[i].FirmwareName, new string(table.Skip(step + 2).Take(patterns[i].FirmwareName.Length).Select(b => (char)b).ToArray()));
            }
        }

        [Fact]
        public void SirenMacrosApplyAfterTheSlideSwitchInputsWereCleared()
        {
            // Program view: the slide switch off and three inputs are cleared, then siren macros
            // are applied; their references skip the macros that are gone.
            var controller = (CenComController)CoreControllerAssembler.AssembleCoreController(new CenComControllerFactory(ControlHeadIdentifier.LargeThreeButton, false));
            controller.ClearInput(19, "Switch20", "SW20");
            controller.ClearInput(22, "Switch23", "SW23");
            // byte.MaxValue is what GetMacroLocation returns for SlideSwitchOff once inputs 19 and
            // 22 have been cleared.
            Assert.Equal(byte.MaxValue, controller.GetMacroLocation(Macro.SlideSwitchOff));

            // This loop has no assert: the test passes as long as no call throws for the location
            // looked up.
            foreach (var macro in new[] { Macro.AirHorn, Macro.Manual, Macro.Wail, Macro.Yelp })
                controller.AddNewMacroReferenceInstructions(macro, controller.GetMacroLocation(macro));
        }

        static int Word(List<byte> bytes, int index)
        {
            // The low byte comes first. For example, 0x2C, 0x01 gives 0x2C + (0x01 << 8) = 300.
            return bytes[index] + (bytes[index + 1] << 8);
        }

        static CantrolController NewCantrolController()
        {
            return (CantrolController)CoreControllerAssembler.AssembleCoreController(new CantrolControllerFactory(ArmIdentifier.Cantrol4Gen3, ControlHeadIdentifier.LargeThreeButton, false, ExtraInputsIdentifier.None, 0));
        }

        static byte[] EmptyCantrolFile()
        {
            // The caller parses these bytes outside any Assert.Throws, so the 113 zero bytes of
            // customer info must leave a file that reads back without error.
            var table = new ConfigurationTable<CantrolGuiTable>();
            table.GuiTable.CustomerInfoBytes.AddRange(new byte[113]);
            return table.Bytes(ByteOrder.LittleEndian).ToArray();
        }
    }
}
