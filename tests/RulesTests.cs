/*
 * Tests the state machine with a scripted state that logs its Enter and Exit calls and returns a
 * settable ID from CheckTransitions, so each test can check the order of calls and which state is
 * current after a series of Update calls.
 */
using System.Collections.Generic;
using Xunit;

// The state machine that the host, the phone and the controllers run.
public class RulesTests
{
    class Step : scr_fsmBaseState
    {
        public int next;
        public List<string> log;

        /// <summary>
        /// next starts as the state's own ID, so by default the state asks to stay put.
        /// </summary>
        public Step(int id, List<string> log) : base(id)
        {
            next = id;
            this.log = log;
        }

        /// <summary>
        /// Both states share one log, so entries record the order of calls across states.
        /// </summary>
        public override void Enter() { log.Add("enter " + GetID()); }
        public override void Exit() { log.Add("exit " + GetID()); }
        public override int CheckTransitions() { return next; }
    }

    [Fact]
    public void StateMachineStaysOnItsOwnIdAndChangesOnAnother()
    {
        List<string> log = new List<string>();
        Step lobby = new Step(0, log), act = new Step(1, log);
        scr_finiteStateMachine machine = new scr_finiteStateMachine(lobby, lobby, act);
        List<int> changes = new List<int>();
        machine.onChangeState += changes.Add;

        // The first Update only enters lobby; the second sees next 0 and changes nothing; after
        // next becomes 1, the third exits 0 and enters 1.
        machine.Update();
        machine.Update();
        lobby.next = 1;
        machine.Update();

        Assert.Equal(new[] { "enter 0", "exit 0", "enter 1" }, log);
        Assert.Equal(new[] { 1 }, changes);
        Assert.Equal(1, machine.GetCurrentStateID());
        Assert.Equal(0, machine.GetPreviousStateID());
        Assert.Same(act, machine.GetCurrentState<Step>());
    }

    [Fact]
    public void StateMachineIgnoresAStateItDoesNotHold()
    {
        List<string> log = new List<string>();
        Step lobby = new Step(0, log);
        scr_finiteStateMachine machine = new scr_finiteStateMachine(lobby, lobby);
        machine.Update();

        // 7 is no held state's ID, so nothing changes.
        machine.ForceChangeState(7);

        Assert.Equal(0, machine.GetCurrentStateID());
        Assert.Equal(new[] { "enter 0" }, log);
    }
}
