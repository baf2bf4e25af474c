/*
 * Runs the two report states of the ClickOnce state machine against a minimal orchestrator and a
 * machine that only records SetState calls. Each state raises its event on the orchestrator and
 * then passes the machine a next state. The availability report passes on the state it was given;
 * the completion report passes null.
 */
using System;
using System.Collections.Generic;
using Alrano.Updater;
using Alrano.Updater.ClickOnce.StateMachine;
using Xunit;

namespace Alrano.Tests.AlranoUpdater
{
    public class StateMachineTests
    {
        private sealed class Orchestrator : AUpdaterAsyncBase
        {
            /// <summary>
            /// Both begin methods return false; these tests use only the orchestrator's events.
            /// </summary>
            protected override bool BeginAsyncUpdate() => false;
            protected override bool BeginAsyncUpdateAvailableCheck() => false;
        }

        private sealed class Machine : IStateMachine
        {
            /// <summary>
            /// Records every state passed in, in call order, so the asserts can check both which
            /// states were set and how many.
            /// </summary>
            public readonly List<IState<IStateMachine>> States = new List<IState<IStateMachine>>();
            public void SetState(IState<IStateMachine> state) => States.Add(state);
        }

        [Fact]
        public void AvailabilityReportRaisesTheResultOnTheOrchestratorThenMovesOn()
        {
            var orchestrator = new Orchestrator();
            var machine = new Machine();
            var next = new StateShutdownApplication(false);
            object sender = null;
            UpdateAvailableCheckCompletedEventArgs args = null;
            orchestrator.UpdateAvailableCheckCompleted += (s, e) => { sender = s; args = e; };

            // The three flags come back below as UpdateAvailable, Cancelled and ManuallyUninstall,
            // in that order.
            new StateReportUpdateAvailability(orchestrator, true, false, true, next).Execute(machine);

            // The event's sender is the orchestrator, not the state that raised it.
            Assert.Same(orchestrator, sender);
            Assert.True(args.UpdateAvailable);
            Assert.False(args.Cancelled);
            Assert.True(args.ManuallyUninstall);
            Assert.Equal(new IState<IStateMachine>[] { next }, machine.States);
        }

        [Fact]
        public void CompletionReportRaisesTheResultOnTheOrchestratorThenEndsTheMachine()
        {
            var orchestrator = new Orchestrator();
            var machine = new Machine();
            var error = new InvalidOperationException();
            UpdateCompletedEventArgs args = null;
            orchestrator.UpdateCompleted += (s, e) => args = e;

            // The error is returned unchanged as args.Error, and the last argument comes back as
            // HasLaunchedNewVersion.
            new StateReportUpdateCompleted(orchestrator, error, false, null, true).Execute(machine);

            Assert.Same(error, args.Error);
            Assert.True(args.HasLaunchedNewVersion);
            // A single null entry means the machine is ended and no other state was set.
            Assert.Equal(new IState<IStateMachine>[] { null }, machine.States);
        }
    }
}
