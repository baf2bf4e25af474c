using System;
using System.Collections;
using Alrano.CanCom.Constraint;
using Alrano.CanCom.FlashPattern;
using Alrano.CanCom.Input;
using Alrano.CanCom.Input.Enums;
using Xunit;

namespace Alrano.Tests.InputOutput
{
    public class InputOutputRulesTests
    {
        [Fact]
        public void SwitchValuesPackModeFlagsAndTarget()
        {
            var switchValues = new SwitchTypeInfo
            {
                InputMode = InputOperation.MomentaryDouble,
                ActivationType = ActivationType.ActiveLow,
                Wrapping = true,
                Enabled = true,
                ReportHardActivations = true,
                HardActivationTarget = 5
            };

            Assert.Equal(new byte[] { 0x03 + 0x10 + 0x40 + 0x80, 0x85 }, switchValues.ToArray());
            Assert.Throws<ArgumentOutOfRangeException>(() => switchValues.HardActivationTarget = 128);
        }

        [Fact]
        public void HoldTimeRoundTripsThroughSliderTicks()
        {
            Assert.Equal("1.5 second timer", HoldTimeTranslator.RetrieveHoldTimeStringValue(15));
            Assert.Equal(15, HoldTimeTranslator.RetrieveHoldTimeValue(HoldTimeTranslator.RetrieveHoldTimeTickValue(15)));
            Assert.Equal("Hold Time Error", HoldTimeTranslator.RetrieveHoldTimeStringValue(16));
            Assert.Equal(1, HoldTimeTranslator.RetrieveHoldTimeValue(10.5));
        }

        [Fact]
        public void DefinitionMasksReadBitStringsOnly()
        {
            BitArray bits = PatternDefinition.ConvertToBitArray("1101");

            Assert.Equal(new[] { true, true, false, true }, new[] { bits[0], bits[1], bits[2], bits[3] });
            Assert.Equal(3, PatternDefinition.ConvertToBitArray((byte)3).Length);
            Assert.Null(PatternDefinition.ConvertToBitArray(3));
        }

        [Fact]
        public void ConstraintMovesInAndOutOfItsSibling()
        {
            var root = new CoreConstraint();
            var first = new CoreConstraint { Parent = root };
            var second = new CoreConstraint { Parent = root };
            root.Add(first);
            root.Add(second);

            second.MoveIn();
            Assert.Same(first, second.Parent);
            Assert.Equal(new IConstraint[] { second }, first.Children);
            Assert.Single(root.Children);

            second.MoveOut();
            Assert.Same(root, second.Parent);
            Assert.Equal(new IConstraint[] { first, second }, root.Children);
        }

        [Fact]
        public void ConstraintCloneCopiesChildrenAndLinksThem()
        {
            var root = new CoreConstraint { LogicalOperator = LogicalOperator.Or };
            root.Add(new CoreConstraint { Parent = root, EqualityOperator = EqualityOperator.NotEquals });

            var clone = (CoreConstraint)root.Clone();

            var child = Assert.IsType<CoreConstraint>(Assert.Single(clone.Children));
            Assert.NotSame(root.Children[0], child);
            Assert.Same(clone, child.Parent);
            Assert.Equal(EqualityOperator.NotEquals, child.EqualityOperator);
            Assert.Equal(LogicalOperator.Or, clone.LogicalOperator);
        }
    }
}
