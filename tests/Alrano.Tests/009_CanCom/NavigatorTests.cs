/*
 * Checks the page order a Navigator reports. Walk sets CurrentPage, then keeps moving to NextPage
 * or PreviousPage until that property reports EndOfPages, collecting each page visited. The tests
 * pin the forward and backward chains and a new Navigator with every property at EndOfPages. They
 * also check which pages count as button-action pages and which one is remembered through
 * UpdatePreviousButtonActionsPage.
 */
using System.Collections.Generic;
using Alrano.CanCom;
using Alrano.Utilities.Enums;
using Xunit;

namespace Alrano.Tests.CanComProgram
{
    public class NavigatorTests
    {
        /// <summary>
        /// The result includes the start page but never EndOfPages. A chain that loops back on
        /// itself would keep this loop running.
        /// </summary>
        private static CanComPage[] Walk(CanComPage start, bool forward)
        {
            var navigator = new Navigator();
            var pages = new List<CanComPage> { start };
            navigator.CurrentPage = start;
            // The neighbour is read once for the test and again for the move, both with the same
            // CurrentPage.
            while ((forward ? navigator.NextPage : navigator.PreviousPage) != CanComPage.EndOfPages)
            {
                navigator.CurrentPage = forward ? navigator.NextPage : navigator.PreviousPage;
                pages.Add(navigator.CurrentPage);
            }
            return pages.ToArray();
        }

        [Fact]
        public void NextAndBackFollowThePages()
        {
            // ButtonActions stands for the last button-action page; Window1 opens Inputs the first time.
            Assert.Equal(new[] { CanComPage.SelectHardware, CanComPage.SelectInput, CanComPage.ButtonProperties, CanComPage.ButtonActions },
                Walk(CanComPage.SelectHardware, true));
            // From Inputs the forward chain passes every settings-style page and ends at Settings,
            // whose NextPage is EndOfPages.
            Assert.Equal(new[] { CanComPage.Inputs, CanComPage.Outputs, CanComPage.Tones, CanComPage.Lightbar, CanComPage.TrafficAdvisor,
                CanComPage.CadenceAndParallelMode, CanComPage.ActivityTone, CanComPage.Priorities, CanComPage.Settings },
                Walk(CanComPage.Inputs, true));
            // Going back from Settings jumps from Priorities straight to ButtonActions, and the
            // walk stops there.
            Assert.Equal(new[] { CanComPage.Settings, CanComPage.Priorities, CanComPage.ButtonActions }, Walk(CanComPage.Settings, false));
            // SelectInput has no previous page, so going back never reaches SelectHardware,
            // although the forward walk starts there.
            Assert.Equal(new[] { CanComPage.ActivityTone, CanComPage.CadenceAndParallelMode, CanComPage.TrafficAdvisor, CanComPage.Lightbar,
                CanComPage.Tones, CanComPage.Outputs, CanComPage.Inputs, CanComPage.ButtonProperties, CanComPage.SelectInput },
                Walk(CanComPage.ActivityTone, false));
        }

        [Fact]
        public void StartsWithNoPageAndNoStep()
        {
            var navigator = new Navigator();

            // Before any page is set, every property reports EndOfPages.
            Assert.Equal(CanComPage.EndOfPages, navigator.CurrentPage);
            Assert.Equal(CanComPage.EndOfPages, navigator.NextPage);
            Assert.Equal(CanComPage.EndOfPages, navigator.PreviousPage);
            Assert.Equal(CanComPage.EndOfPages, navigator.PreviousButtonActionsPage);
        }

        [Fact]
        public void RemembersOnlyButtonActionPages()
        {
            var navigator = new Navigator();

            navigator.UpdatePreviousButtonActionsPage(CanComPage.Tones);
            navigator.UpdatePreviousButtonActionsPage(CanComPage.Priorities);
            navigator.CurrentPage = CanComPage.CadenceAndParallelMode;

            // Tones was passed first and Priorities second, yet Tones is what remains.
            Assert.Equal(CanComPage.Tones, navigator.PreviousButtonActionsPage);
            Assert.True(navigator.CurrentPageIsButtonActionPage());
            navigator.CurrentPage = CanComPage.ButtonProperties;
            // CadenceAndParallelMode counts as a button-action page; ButtonProperties does not.
            Assert.False(navigator.CurrentPageIsButtonActionPage());
        }
    }
}
