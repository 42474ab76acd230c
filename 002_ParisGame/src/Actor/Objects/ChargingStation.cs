/*
 * A whip target that refills the Paladin's HP from a finite pool of HealAmount, with a three-state
 * machine: Idle, Draining and Depleted. Activate heals from the pool and moves to Draining.
 * Draining plays the drain animation until it reaches the frame that matches the share of the pool
 * used, then pauses there and returns to Idle. When the pool is empty, it waits for the animation
 * to finish and goes to Depleted for good. Reset refills the pool and re-reads the whip anchor.
 * While Idle, the station also registers itself each tick as an activation target for nearby
 * Squires on the side it faces.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Messaging;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Engine.System.Localisation;
using Paris.Game.Actor.Objects;
using Paris.Game.Effects;
using Paris.System.FSM;
using System;
using System.ComponentModel;
using System.Linq;

namespace Paris.Game.Actor.Objects
{
    /// <summary>
    /// An object used to recharge Paladin, when the player attaches to it using the whip.
    /// </summary>
    public sealed class ChargingStation : Actor2d, IWhipTarget, IPlayerActivationTarget
    {
        private enum States
        {
            Idle,
            Draining,
            Depleted
        }

        /// <summary>
        /// Shown by the player's action indicator for every player.
        /// </summary>
        private LocID _actionText = new LocID("mnuRechargePaladin");
        private PaletteFlashFX _paletteFlashFX = new PaletteFlashFX();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Prefab)]
        [Category("Class")]
        [Description("Amount to heal")]
        public int HealAmount { get; set; } = 350;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Prefab)]
        [Category("Sounds")]
        [Description("")]
        public SoundID DrainingLoopSound { get; set; } = new SoundID();

        private Vector3 _whipAttachPoint;
        private bool _horizontalFlipped;

        /// <summary>
        /// Heal points still left in the pool; starts at HealAmount on Reset and only decreases.
        /// </summary>
        private int _healLeft;

        #region IPlayerActivationTarget
        public LocID GetActionText(Player player)
        {
            return _actionText;
        }

        public Vector2 GetActionPosition(Player player, bool flippedToLeft)
        {
            // The indicator sits 24 units to the right when flipped, 24 to the left otherwise, and
            // 12 units up.
            return Position.ToVector2() + new Vector2(HorizontalFlipped ? 24 : -24, -12);
        }

        public bool IsActionIndicatorFlippedToLeft(Player player)
        {
            return !HorizontalFlipped;
        }

        public bool CanActivate(Player player)
        {
            return true;
        }

        public void Activate(Player player)
        {
        }
        #endregion

        #region IWhipTarget
        public Vector3 WhipAttachPoint => _whipAttachPoint;

        /// <summary>
        /// Attachment is only allowed while Idle, so a station that is draining or empty cannot be
        /// grabbed.
        /// </summary>
        public bool CanAttach => _fsm.IsInState((byte)States.Idle);

        public bool CanSwing => false;

        /// <summary>
        /// Returns a duration: the summed frame time of the drain animation up to the new pool
        /// level on a successful heal, 1 if there is no "Draining" animation, 0.3 when the Paladin
        /// is already full or no Squire is found, and 0 when not Idle.
        /// </summary>
        public float Activate()
        {
            if (_fsm.IsInState((byte)States.Idle))
            {
                SendMessage(Scene2d.Active.HUD, GameMessageType.TutorialComplete, new TutorialCompleteMessageInfo(Data.TutorialType.ChargeStation));

                var player = Scene2d.Active.GetGameObjectsOfType<Squire>().FirstOrDefault();
                var status = player?.Status;
                if (status != null && status.PaladinHP < status.PaladinMaxHP)
                {
                    //heal either for the max rate, or the amount healed for
                    _healLeft -= (status.HealPaladin(_healLeft));
                    SendMessageAll(GameMessageType.PlayerHealed, new PlayerHealedMessageInfo(PlayerType.Paladin, HealType.ChargingStation));

                    _fsm.ChangeState((byte)States.Draining);

                    if (Animator.TryGetAnimationByName("Draining", out int animDrain))
                    {
                        //get the frame that we would've stopped at this round
                        float f = 0.0f;
                        var anim = Animator.AnimationData.Animations[animDrain];
                        // Share of the pool used so far. Example: HealAmount 350, 100 healed,
                        // leaving 250; percent = 1 - 250/350 ≈ 0.286; with 10 frames c = 2, so the
                        // durations of frames 0 and 1 are summed.
                        float percent = 1.0f - ((float)_healLeft / HealAmount);
                        int c = (int)(anim.Frames.Count * percent);
                        for (int i = 0; i < c; i++)
                        {
                            f += anim.Frames[i].Duration;
                        }
                        return f;
                    }
                    else
                    {
                        return 1.0f;
                    }
                }
                else
                {
                    // Nothing to heal, so the station flashes a reject palette and keeps its pool.
                    _paletteFlashFX.Start(PaletteFlashAnimation.REJECT_ACTIVATION);
                    return 0.3f;
                }
            }

            return 0.0f;
        }
        #endregion

        public override bool HorizontalFlipped
        {
            get => _horizontalFlipped;
            set
            {
                _horizontalFlipped = value;

                //update animation if needed
                if (Animator != null && Animator.CurrentAnimationName.StartsWith("Idle"))
                {
                    PlayAnimation("Idle", false);
                }
            }
        }

        public override void Init()
        {
            base.Init();

            _paletteFlashFX.Init();
        }

        public override void Uninit()
        {
            base.Uninit();
        }

        protected override void AddStates()
        {
            base.AddStates();
            _fsm.AddState(new FSM.State(StateIdle));
            _fsm.AddState(new FSM.State(StateDraining));
            _fsm.AddState(new FSM.State(StateDepleted));
        }

        public override void PlayAnimation(string name, bool keepFrame = false, float speed = 1)
        {
            // Flipped stations use animation names with "right" appended, for example "Draining"
            // becomes "Drainingright".
            string sFinalName = name;
            if (HorizontalFlipped)
            {
                sFinalName += "right";
            }
            base.PlayAnimation(sFinalName, keepFrame, speed);
        }

        public override void CreateBody()
        {
            base.CreateBody();
            if (BodyComponent != null)
            {
                BodyComponent.CollisionType = CollisionFlag.Scenery;
                // Scenery type with an empty mask: the body is present for collision type checks
                // but tests against nothing itself.
                BodyComponent.CollisionMask = CollisionFlag.None;
                BodyComponent.PlayfieldType = PlayfieldFlag.Actor;
            }
        }

        public override void Reset()
        {
            base.Reset();
            _healLeft = HealAmount;
            _paletteFlashFX.Reset();

            Vector2 pos = Vector2.Zero;
            // Falls back to the station's own position when the animation has no "Whip" anchor.
            if (Animator.TryGetAnchorPointByName("Whip", ref pos))
            {
                _whipAttachPoint = pos.ToVector3();
            }
            else
            {
                _whipAttachPoint = Position;
            }

            // Set after the pool is refilled so Idle's Enter sees a full pool and plays the Idle
            // animation.
            _fsm.SetState((byte)States.Idle);
        }

        public override void Render()
        {
            base.Render();
            _paletteFlashFX.Render(Animator, 1, 0);
        }


        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            _paletteFlashFX.Tick(deltaTime);
        }

        public void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    // After a partial drain the pool is below HealAmount, so Idle is not replayed
                    // and the drain animation stays paused on the frame that shows the remaining
                    // charge.
                    if (_healLeft == HealAmount)
                    {
                        PlayAnimation("Idle");
                    }
                    break;

                case FSM.StateStep.Tick:
                    //be detectable when being near, with which side facing (if activated through control scheme)
                    var players = Scene2d.Active.GetGameObjectsOfType<Squire>();
                    foreach (var player in players)
                    {
                        // A player only counts on the side the station faces: when flipped, the
                        // player must be to its right; otherwise, to its left.
                        if ((player.Position.X > this.Position.X) == HorizontalFlipped)
                        {
                            //check for range
                            Vector2 delta = player.Position2D - GetActionPosition(player, !HorizontalFlipped);
                            // The player must be within 48 units horizontally and 34 vertically of
                            // the action point. The target is re-added every tick while this
                            // holds.
                            if (Math.Abs(delta.X) < 48 && Math.Abs(delta.Y) < 34)
                            {
                                player.AddActivationTarget(this);
                            }
                        }
                    }
                    break;
            }
        }

        public void StateDraining(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    //play drain animation partially if needed
                    if (Animator.Paused)
                    {
                        //un-pause if needed
                        var anim = Animator.CurrentAnimation;
                        float percent = 1.0f - ((float)_healLeft / HealAmount);
                        int c = (int)(anim.Frames.Count * percent);
                        if (c != Animator.CurrentFrameID)
                        {
                            Animator.Paused = false;
                        }
                    }
                    else
                    {
                        // First drain: the animation starts from frame 0.
                        PlayAnimation("Draining");
                    }

                    _paletteFlashFX.Start(PaletteFlashAnimation.HEAL_CHARGING_STATION);

                    break;

                case FSM.StateStep.Tick:
                    // Called on every Draining tick for as long as the state lasts.
                    AudioManager.Singleton.PlaySound(DrainingLoopSound);

                    //done when animation done
                    if (_healLeft == 0)
                    {
                        // With an empty pool the animation runs to its end before the station
                        // becomes Depleted.
                        if (Animator.Finished)
                        {
                            _fsm.ChangeState((byte)States.Depleted);
                        }
                    }
                    else
                    {
                        //when matching the frame with the current heal left, pause
                        var anim = Animator.CurrentAnimation;
                        float percent = 1.0f - ((float)_healLeft / HealAmount);
                        int c = (int)(anim.Frames.Count * percent);
                        // Pauses on the frame that matches the pool level. Example: 250 of 350
                        // left with 10 frames pauses on frame 2. Pausing here keeps that frame on
                        // screen while Idle.
                        if (Animator.Paused || (Animator.HasJustChangedFrame && Animator.CurrentFrameID == c))
                        {
                            Animator.Paused = true;
                            _fsm.ChangeState((byte)States.Idle);
                        }
                    }

                    break;
            }
        }

        public void StateDepleted(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    // Depleted has no exit transition here; only Reset returns the station to
                    // Idle.
                    PlayAnimation("Depleted");
                    break;
            }
        }
    }
}
