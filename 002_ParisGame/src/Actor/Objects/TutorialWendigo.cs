/*
 * Scripted tutorial wendigo. It idles until its position enters the camera's screen zone, then
 * plays its roar sound and animation at double speed, broadcasting WendigoRoarTutorialEvent on
 * frame 6 and switching to a jump on frame 27. The jump carries it upward at 400 units per second
 * until it is no longer visible, and then it is deactivated. Reset puts it back in Idle.
 */
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Messaging;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.System.FSM;
using System;

namespace Paris.Game.Actor.Objects;

public class TutorialWendigo : Actor2d
{
    public SoundID _roarSound = new SoundID("FoeWendigoBattleCry");


    protected override void AddStates()
    {
        base.AddStates();
        _fsm.AddState(StateIdle);
        _fsm.AddState(StateScream);
        _fsm.AddState(StateJumpOut);
    }


    public override void Reset()
    {
        base.Reset();
        // Index 0 is Idle, since the indices follow the States enum and the AddState order.
        _fsm.SetState(0);
    }


    public void StateIdle(FSM.StateStep stateStep, float deltaTime)
    {
        switch (stateStep)
        {
            case FSM.StateStep.Enter:
                this.PlayAnimation("Idle");
                break;
            case FSM.StateStep.Tick:
                // Only the single point Position2D is tested, so the roar starts as soon as that
                // point is on screen.
                if (Scene2d.Active.CurrentCamera.GetScreenZone().Contains(base.Position2D)) {
                    _fsm.ChangeState(1);
                }
                break;
            case FSM.StateStep.Init:
            case FSM.StateStep.Exit:
            case FSM.StateStep.Uninit:
                break;
        }
    }


    public void StateScream(FSM.StateStep stateStep, float deltaTime)
    {
        switch (stateStep)
        {
            case FSM.StateStep.Enter:
                AudioManager.Singleton.PlaySound(_roarSound);
                this.PlayAnimation("Roar");
                base.Animator.PlaySpeed = 2f;
                break;
            case FSM.StateStep.Tick:
                // HasJustChangedFrame limits each check to the tick on which the frame is entered,
                // so the event is sent once even if frame 6 lasts more than one tick.
                if (base.Animator.HasJustChangedFrame && base.Animator.CurrentFrameID == 6) {
                    SendMessageAll(GameMessageType.WendigoRoarTutorialEvent);
                }
                if (base.Animator.HasJustChangedFrame && base.Animator.CurrentFrameID == 27) {
                    _fsm.ChangeState(2);
                }
                break;
            case FSM.StateStep.Init:
            case FSM.StateStep.Exit:
            case FSM.StateStep.Uninit:
                break;
        }
    }


    public void StateJumpOut(FSM.StateStep stateStep, float deltaTime)
    {
        switch (stateStep)
        {
            case FSM.StateStep.Enter:
                this.PlayAnimation("Jump");
                break;
            case FSM.StateStep.Tick:
                // Y falls by 400 per second, which at a 1/60 second step is about 6.7 units per
                // tick.
                base.Position = base.Position.WithY(base.Position.Y - 400f * deltaTime);
                if (!base.IsVisibleOnScreen) {
                    base.Active = false;
                }
                break;
            case FSM.StateStep.Init:
            case FSM.StateStep.Exit:
            case FSM.StateStep.Uninit:
                break;
        }
    }


    private enum States
    {
        Idle,
        Scream,
        JumpOut
    }
}
