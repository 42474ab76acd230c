/*
 * Implements a checkpoint platform where the paladin plants a weapon to register a respawn point
 * and can later pull it back out. Collisions on a separate detection body record which paladin is
 * standing on top. While the state machine is in Idle or Disabled, each tick offers this object to
 * that paladin as an activation target, but only once the activation cooldown allows it. Activate
 * drives the transitions: Idle goes to Activated, which waits for a weapon to be assigned and then
 * moves to Disabled with the weapon drawn in the block. From Disabled, Activate returns the weapon
 * to the paladin and goes back to Idle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris;

using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Data;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Messaging;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Game.Actor.Obstacle;
using Paris.Game.Combat;
using Paris.Game.Data;
using Paris.Game.Levels;
using Paris.Game.System;
using Paris.System.FSM;
using Paris.Engine.System.Localisation;

namespace Paris.Game.Actor.Objects
{
    /// <summary>
    /// Acts as solid terrain and as a player activation target. The stage is told when it becomes
    /// the active checkpoint and when it stops being one.
    /// </summary>
    public class Checkpoint : Actor2d, IPlayerActivationTarget
    {
        /// <summary>
        /// Idle means no weapon is planted, Activated means it is waiting for the paladin to hand
        /// over a weapon, and Disabled means a weapon is planted. Count is not registered as a
        /// state in AddStates.
        /// </summary>
        protected enum States
        {
            Idle,
            Activated,
            Disabled,
            Count
        }

        private const string SWORD_PLANT_VFX_TEMPLATE = @"FX\SwordPlantVFX";
        private const float SWORD_PLANT_CROP_Y = 1f;

        /// <summary>
        /// Cooldowns in seconds, applied after a weapon is planted (4.0) and after one is removed
        /// (0.3), before the checkpoint accepts another activation.
        /// </summary>
        protected const float ACTIVATION_COOLDOWN_ADDED_CHECKPOINT = 4.0f;
        protected const float ACTIVATION_COOLDOWN_REMOVED_CHECKPOINT = 0.3f;

        /// <summary>
        /// If no paladin has been detected on top for this many seconds, the cooldown is bypassed
        /// and activation is allowed again.
        /// </summary>
        protected const float ACTIVATION_COOLDOWN_CLEAR_MIN_TIME_SINCE_LAST_PALADIN = 0.8f;

        /// <summary>
        /// How long, in seconds, a removed weapon stays drawn in flash mode before the renderer is
        /// hidden.
        /// </summary>
        private const float WEAPON_FLASH_THEN_HIDE_DURATION = 0.1f;

        //-------------------------------------------------------------------------------
        //Attributes
        //-------------------------------------------------------------------------------

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [global::System.ComponentModel.Category(@"Class")]
        [global::System.ComponentModel.Description(@"Action text to display when near.")]
        public LocID ActionTextInsertWeapon { get; set; } = new LocID(@"mnuCheckpointUse");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [global::System.ComponentModel.Category(@"Class")]
        [global::System.ComponentModel.Description(@"Action text to display when near.")]
        public LocID ActionTextRemoveWeapon { get; set; } = new LocID(@"mnuCheckpointRemoveWeapon");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [global::System.ComponentModel.Category(@"Class")]
        [global::System.ComponentModel.Description(@"Priority for the block")]
        public RenderPriorityID BlockPriority { get; set; } = new RenderPriorityID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [global::System.ComponentModel.Category(@"Class")]
        [global::System.ComponentModel.Description(@"Priority for planted weapon (when nothing active is standing on the platform)")]
        public RenderPriorityID WeaponPlantInactivePriority { get; set; } = new RenderPriorityID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [global::System.ComponentModel.Category(@"Class")]
        [global::System.ComponentModel.Description(@"Priority for planted weapon")]
        public RenderPriorityID WeaponPlantPriority { get; set; } = new RenderPriorityID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [global::System.ComponentModel.Category(@"Class")]
        [global::System.ComponentModel.Description(@"Offset for the weapon when planted.")]
        public Microsoft.Xna.Framework.Vector3 WeaponPlantOffset { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [global::System.ComponentModel.Category(@"Class")]
        [global::System.ComponentModel.Description(@"Offset to display action indicator when near.")]
        public Microsoft.Xna.Framework.Vector2 ActionOffset { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [global::System.ComponentModel.Category(@"Class")]
        [global::System.ComponentModel.Description(@"Offset for respawning the paladin")]
        public Microsoft.Xna.Framework.Vector3 PaladinRespawnOffset { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [global::System.ComponentModel.Category(@"Sounds")]
        [global::System.ComponentModel.Description(@"")]
        public SoundID ActivateSound { get; set; } = new SoundID("CheckpointActivate");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [global::System.ComponentModel.Category(@"Sounds")]
        [global::System.ComponentModel.Description(@"")]
        public SoundID DeactivateSound { get; set; } = new SoundID("GrabItem");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [global::System.ComponentModel.Category(@"Instance")]
        [global::System.ComponentModel.Description(@"Is the action indicator flipped to the left for this instance?")]
        public bool ActionIndicatorFlippedToLeft { get; set; }

        //-------------------------------------------------------------------------------
        //Private attributes
        //-------------------------------------------------------------------------------
        private AnimatedObject2d _blockAnimator = new AnimatedObject2d();
        /// <summary>
        /// Paladin who last activated this checkpoint. Activated and Disabled call into it, and it
        /// receives the weapon back on removal.
        /// </summary>
        private Paladin _paladin;
        /// <summary>
        /// Set by OnCollision when a paladin stands on top, and cleared after each Idle or Disabled
        /// tick, so collisions must report it again every frame.
        /// </summary>
        private Paladin _detectedPaladin;
        /// <summary>
        /// Seconds since a paladin was last seen on top. Reset does not clear it.
        /// </summary>
        private float _timeSinceLastPaladin;
        /// <summary>
        /// Cleared at the start of Tick and set by collisions, so Render sees only what was
        /// detected since the last Tick. Each player collision overwrites it, so the last reported
        /// player decides the value.
        /// </summary>
        private bool _hasDetectedAnyPlayer;

        protected WeaponRenderer _weaponRenderer = new WeaponRenderer();
        private Weapon _weapon;

        /// <summary>
        /// Gates CanActivate. It is cleared on every activation and set again by the Idle or
        /// Disabled tick once the cooldown expires or the platform has been empty long enough.
        /// </summary>
        protected bool _activationReady;
        protected float _activationCooldown;

        /// <summary>
        /// Counts down after a weapon is removed. While it is positive, the weapon is drawn in
        /// flash mode at priority 0, and when it reaches zero the renderer is hidden.
        /// </summary>
        private float _weaponFlashThenHideTimer;

        private DetectionComponent _detectionComponent;

        /// <summary>
        /// Set only when the Activated state hands over to Disabled. It decides whether entering
        /// Disabled plays the sound, VFX and camera shake.
        /// </summary>
        protected bool _wasDisabledByPlayer;

        //-------------------------------------------------------------------------------
        //Constructors
        //-------------------------------------------------------------------------------
        public Checkpoint()
        {
            _detectionComponent = new DetectionComponent(this);
        }

        public LocID GetActionText(Player player)
        {
            // Idle shows the insert-weapon prompt. Any other state shows the remove-weapon prompt.
            return _fsm.IsInState((byte)States.Idle) ? ActionTextInsertWeapon : ActionTextRemoveWeapon;
        }

        public Microsoft.Xna.Framework.Vector2 GetActionPosition(Player player, bool flippedToLeft)
        {
            // ActionOffset is passed through InvertFacing with the negated flip flag before being
            // added to the checkpoint position.
            return Position.ToVector2() + ActionOffset.InvertFacing(!flippedToLeft);
        }

        public bool IsActionIndicatorFlippedToLeft(Player player)
        {
            return ActionIndicatorFlippedToLeft;
        }
        public bool CanActivate(Player player)
        {
            bool result;
            if (player is Paladin)
            {
                Paladin paladin = (Paladin)player;
                // Only a paladin with control can activate, and only while activation is ready. In
                // Idle it must also be carrying a weapon. In Disabled no weapon is needed, because
                // it takes the planted one. In Activated the result is always false.
                result
                    = paladin.HasControl
                    && _activationReady
                    && (
                        (_fsm.IsInState((byte)States.Idle) && paladin.Weapon != null)
                        || _fsm.IsInState((byte)States.Disabled)
                    );
            }
            else
            {
                result = false;
            }
            return result;
        }

        public void Activate(Player player)
        {
            if (CanActivate(player))
            {
                // Kept so that StateActivated can call back into this paladin and the Disabled
                // branch can return the weapon to it.
                _paladin = (Paladin)player;
                if (_fsm.IsInState((byte)States.Idle))
                {
                    // Planting path: the renderer is hidden and the flash is cancelled until a
                    // weapon arrives and Disabled shows it.
                    _weaponRenderer.Visible = false;
                    _weaponFlashThenHideTimer = 0;
                    _activationReady = false;
                    _fsm.ChangeState((byte)States.Activated);
                }
                else if (_fsm.IsInState((byte)States.Disabled))
                {
                    // Removal path: the current context is told only when it is a Stage. In other
                    // contexts this step is skipped.
                    Stage stage = ContextManager.Singleton.CurrentContext as Stage;
                    if (stage != null)
                    {
                        stage.DeactivateCheckpoint(this);
                    }

                    GameObjectPoolManager.Singleton.SpawnObject(@"FX\ItemPickupFX", new Microsoft.Xna.Framework.Vector3(Position.X, BodyComponent.GetCollisionAtWorldPos().Top - 8, 0));
                    AudioManager.Singleton.PlaySound(DeactivateSound, -1);

                    // Runs before the state change, because leaving Disabled clears _weapon.
                    // ForceEquipWeapon lets subclasses decide how the weapon is added.
                    _paladin.AddWeapon(_weapon, ForceEquipWeapon);
                    _activationReady = false;
                    // Example: with a 0.3 s cooldown, the paladin can plant again about 0.3 s
                    // after pulling the weapon out, or earlier if the 0.8 s empty-platform rule
                    // fires first.
                    _activationCooldown = ACTIVATION_COOLDOWN_REMOVED_CHECKPOINT;
                    // The renderer still holds the removed weapon, so it keeps drawing it in flash
                    // mode for 0.1 s. Tick then hides it.
                    _weaponFlashThenHideTimer = WEAPON_FLASH_THEN_HIDE_DURATION;
                    SendMessageAll((int)GameMessageType.CheckpointDeactivate);
                    _fsm.ChangeState((byte)States.Idle);
                }
            }
        }

        public Microsoft.Xna.Framework.Vector3 PaladinRespawnPosition
        {
            get { return Position + PaladinRespawnOffset; }
        }

        public Weapon Weapon
        {
            get { return _weapon; }
            set
            {
                _weapon = value;
                // Setting the weapon also updates the renderer, so the planted weapon is drawn.
                // Assigning a weapon is also what lets StateActivated move on to Disabled.
                _weaponRenderer.Weapon = _weapon;
            }
        }

        public override bool Active
        {
            get
            {
                return (base.Active);
            }
            set
            {
                base.Active = value;
                // The Active, Position and CollisionBox overrides each copy the new value to the
                // detection component, keeping its body aligned with the checkpoint.
                _detectionComponent.Active = value;
            }
        }

        public override Microsoft.Xna.Framework.Vector3 Position
        {
            get
            {
                return base.Position;
            }
            set
            {
                base.Position = value;
                // The detection component is given the getter's value, not the raw input, so it
                // matches whatever the base class stored.
                _detectionComponent.Position = Position;
            }
        }

        public override Microsoft.Xna.Framework.Rectangle CollisionBox
        {
            get
            {
                return base.CollisionBox;
            }
            set
            {
                base.CollisionBox = value;
                // The detection zone is the same rectangle as the collision box, so paladins are
                // detected over the block's footprint.
                _detectionComponent.DetectionZone = CollisionBox;
            }
        }

        protected virtual bool ForceEquipWeapon
        {
            // Passed to Paladin.AddWeapon when a weapon is removed. Subclasses override it to
            // change how the returned weapon is equipped.
            get { return false; }
        }

        public override void Init()
        {
            base.Init();

            // One pooled instance each of the plant and pickup effects is reserved for SpawnObject
            // in StateDisabled and Activate.
            GameObjectPoolManager.Singleton.AddPool(SWORD_PLANT_VFX_TEMPLATE, 1);
            GameObjectPoolManager.Singleton.AddPool(@"FX\ItemPickupFX", 1);
            _detectionComponent.Init();

            _blockAnimator.AnimationSetPath = AnimationSet;
            _blockAnimator.Init();

            _weaponRenderer.Visible = false;

            // Outside the editor, Init waits until weapons are preloaded.
            if (!ContextManager.Singleton.EditorMode)
            {
                WeaponManager.Singleton.WaitUntilPreloaded();
            }
        }

        public override void Uninit()
        {
            base.Uninit();
            _detectionComponent.Uninit();

            _blockAnimator.Uninit();
            _weaponRenderer.Uninit();
        }

        //-------------------------------------------------------------------------------
        //Methods
        //-------------------------------------------------------------------------------
        public override void CreateBody()
        {
            base.CreateBody();

            if (BodyComponent != null)
            {
                // Registers the body as terrain on the obstacle playfield with an empty collision
                // mask. The detection zone is resynced here because the body is created after the
                // collision box may have been set.
                BodyComponent.CollisionType = CollisionFlag.Terrain;
                BodyComponent.CollisionMask = CollisionFlag.None;
                BodyComponent.PlayfieldType = PlayfieldFlag.Obstacles;

                _detectionComponent.DetectionZone = CollisionBox;
            }
        }

        protected override void AddMessageLinks()
        {
            base.AddMessageLinks();
            // Subscribes to both checkpoint messages. ProcessMessage itself only forwards to the
            // base class.
            LinkMessage((int)GameMessageType.CheckpointActivate);
            LinkMessage((int)GameMessageType.CheckpointDeactivate);
        }

        protected override void AddStates()
        {
            base.AddStates();

            _fsm.AddState(new FSM.State(StateIdle));
            _fsm.AddState(new FSM.State(StateActivated));
            _fsm.AddState(new FSM.State(StateDisabled));
        }

        public override void Reset()
        {
            base.Reset();

            _detectionComponent.Reset();

            // Starts ready with no cooldown and no weapon, so the first paladin with a weapon can
            // plant immediately.
            _activationReady = true;
            _activationCooldown = 0;
            _detectedPaladin = null;
            _paladin = null;
            _weapon = null;

            _blockAnimator.Reset();
            _blockAnimator.CurrentAnimationName = @"Block";
            _blockAnimator.Visible = true;

            _weaponRenderer.Reset();
            _weaponRenderer.Visible = false;
            _weaponFlashThenHideTimer = 0;

            _wasDisabledByPlayer = false;

            // Every reset ends in Idle with the block visible and the weapon renderer hidden.
            _fsm.SetState((byte)States.Idle);
        }

        public override bool OnCollision(RigidBody childBody, RigidBody otherBody)
        {
            if (childBody == _detectionComponent.BodyComponent)
            {
                Player player = otherBody.Owner as Player;
                if (player != null)
                {
                    // Collisions are only handled when they come from the detection body, not from
                    // the terrain body.
                    _hasDetectedAnyPlayer = player.IsActivePlayerObject;
                    Paladin paladin = player as Paladin;
                    if (paladin != null)
                    {
                        Microsoft.Xna.Framework.Rectangle checkpointCollision = childBody.GetCollisionAtWorldPos();
                        // A paladin counts only when its Y is at most 2 pixels below the top of
                        // the detection zone. Example: with the zone top at 200, Y of 202 counts
                        // and Y of 203 does not.
                        if (paladin.Position.Y <= checkpointCollision.Y + 2)
                        {
                            _detectedPaladin = paladin;
                        }
                    }
                }
            }

            return true;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            _blockAnimator.Tick(deltaTime);
            _weaponRenderer.Tick(deltaTime);

            // Cleared before the collision pass so that Render's priority choice reflects only the
            // current frame.
            _hasDetectedAnyPlayer = false;

            // Counts down only after a removal. Reaching zero clamps the timer and hides the
            // renderer, ending the flash.
            if (_weaponFlashThenHideTimer > 0)
            {
                _weaponFlashThenHideTimer -= deltaTime;
                if (_weaponFlashThenHideTimer <= 0)
                {
                    _weaponFlashThenHideTimer = 0;
                    _weaponRenderer.Visible = false;
                }
            }
        }

        public override void Render()
        {
            base.Render();

            if (_blockAnimator.Visible)
            {
                _blockAnimator.SetPosition(Position);
                _blockAnimator.Render(BlockPriority.GetRenderPriority());
            }

            if(_weaponRenderer.Visible)
            {
                // Flash mode applies while the post-removal timer runs. Otherwise the planted
                // weapon draws normally.
                WeaponRenderMode weaponRenderMode = _weaponFlashThenHideTimer > 0 ? WeaponRenderMode.Flash : WeaponRenderMode.Normal;

                float weaponRotation;
                Microsoft.Xna.Framework.Graphics.Texture2D weaponTexture;
                Microsoft.Xna.Framework.Rectangle weaponSourceRectance;
                Microsoft.Xna.Framework.Vector2 weaponRotationOrigin;
                SpriteEffects spriteEffects;

                if (_weaponRenderer.GetDrawArguments(weaponRenderMode, out weaponRotation, out weaponTexture, out weaponSourceRectance, out weaponRotationOrigin, out spriteEffects))
                {
                    // The anchor is the position plus WeaponPlantOffset, raised by half the blade
                    // height on Y.
                    Microsoft.Xna.Framework.Vector3 weaponPosition = Position + WeaponPlantOffset - ((_weaponRenderer.BladeHeight / 2) * Microsoft.Xna.Framework.Vector3.UnitY);
                    // Returns the sprite's world top: the anchor Y minus the source height below
                    // the rotation origin.
                    int weaponWorldTop(Microsoft.Xna.Framework.Vector3 weaponPositionAtTopOfBlade) => (int)weaponPositionAtTopOfBlade.Y - (weaponSourceRectance.Height - (int)weaponRotationOrigin.Y);

                    // One pixel below the block's collision top. Weapon pixels past this line are
                    // cropped, so the blade appears to sink into the block.
                    int checkpointTopSafePixel = (int)(BodyComponent.GetCollisionAtWorldPos().Top + SWORD_PLANT_CROP_Y);

                    int weaponTopWorldY                   = weaponWorldTop(weaponPosition);
                    int weaponVisibleHeight               = weaponSourceRectance.Height;
                    int weaponVisibleBottomYAfterClipping = checkpointTopSafePixel - weaponTopWorldY;
                    // Rows left beyond the safe line. Example: source height 40 and origin Y 10 at
                    // anchor Y 100 give a top of 70. With the block top at 95 the safe pixel is
                    // 96, so 26 rows stay visible and 14 are clipped.
                    int weaponBottomClip                  = weaponVisibleHeight - weaponVisibleBottomYAfterClipping;

                    // The clipped rows are removed from the start of the source rectangle and the
                    // origin is shifted by the same amount. With the renderer rotated by Pi when
                    // Disabled is entered, these rows are drawn at the bottom. In the example, the
                    // source Y grows by 14, the height becomes 26 and the origin Y becomes -4.
                    if (weaponBottomClip > 0)
                    {
                        weaponSourceRectance.Y += weaponBottomClip;
                        weaponSourceRectance.Height -= weaponBottomClip;

                        weaponRotationOrigin.Y -= weaponBottomClip;
                    }

                    var detectionZone = _detectionComponent.BodyComponent.GetCollisionAtWorldPos();

                    // The platform-occupied priority is used when any active player was detected
                    // this frame. Otherwise the inactive priority is used.
                    float weaponRenderPriority = _hasDetectedAnyPlayer ? WeaponPlantPriority.GetRenderPriority()
                                                     : WeaponPlantInactivePriority.GetRenderPriority();

                    if (_weaponFlashThenHideTimer > 0)
                    {
                        // While flashing after removal, the weapon is drawn at priority 0.
                        weaponRenderPriority = 0;
                    }

                    Renderer.Singleton.DrawTexture(
                        weaponTexture,
                        weaponSourceRectance,
                        weaponPosition.ToVector2(),
                        weaponRotationOrigin,
                        weaponRotation,
                        1,
                        spriteEffects,
                        Microsoft.Xna.Framework.Color.White,
                        weaponRenderPriority
                    );
                }
            }

        }

        public override void RenderDebug()
        {
            base.RenderDebug();

            // Debug view marks the weapon plant anchor in red.
            Renderer.Singleton.DrawDot(new Microsoft.Xna.Framework.Vector2(Position.X, Position.Y) + WeaponPlantOffset.ToVector2(), Microsoft.Xna.Framework.Color.Red);
        }

        public override void RenderEditor()
        {
            base.RenderEditor();

            if (Selected)
            {
                Renderer.Singleton.DrawDot(new Microsoft.Xna.Framework.Vector2(Position.X, Position.Y) + WeaponPlantOffset.ToVector2(), Microsoft.Xna.Framework.Color.Red);

                // In the editor, a selected checkpoint also shows the paladin respawn point in
                // cyan.
                Renderer.Singleton.DrawDot(new Microsoft.Xna.Framework.Vector2(Position.X, Position.Y) + PaladinRespawnOffset.ToVector2(), Microsoft.Xna.Framework.Color.Cyan);
            }
        }

        public override void ProcessMessage(ParisObject sender, int messageType, MessageExtraInfo param)
        {
            base.ProcessMessage(sender, messageType, param);
        }


        public void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    Animator.CurrentAnimationName = "Idle";
                    break;
                case FSM.StateStep.Tick:
                    // The cooldown keeps decreasing below zero and is only reset by activations.
                    _activationCooldown -= deltaTime;

                    if (_detectedPaladin == null)
                    {
                        _timeSinceLastPaladin += deltaTime;
                    }
                    else
                    {
                        _timeSinceLastPaladin = 0;
                    }

                    // Ready when either the cooldown has run out or the platform has been empty
                    // for at least 0.8 s. Example: after a 4 s plant cooldown, a paladin who steps
                    // off for 0.8 s can interact again early.
                    if (_activationCooldown <= 0
                        || _timeSinceLastPaladin >= ACTIVATION_COOLDOWN_CLEAR_MIN_TIME_SINCE_LAST_PALADIN)
                    {
                        _activationReady = true;
                    }

                    // Offers this checkpoint to the paladin standing on it only when CanActivate
                    // passes. Clearing _detectedPaladin afterwards forces fresh detection next
                    // frame.
                    if (_detectedPaladin != null && CanActivate(_detectedPaladin))
                    {
                        _detectedPaladin.AddActivationTarget(this);
                    }
                    _detectedPaladin = null;
                    break;
            }
        }

        public void StateActivated(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    _paladin.ActivateCheckpoint(this);
                    // Tells the HUD that the checkpoint tutorial step is done.
                    SendMessage(Scene2d.Active.HUD, (int)GameMessageType.TutorialComplete, new TutorialCompleteMessageInfo(TutorialType.Checkpoint)); //Confirm the checkpoint has been completed for tutorial purposes
                    break;
                case FSM.StateStep.Tick:
                    // Waits in Activated until a weapon is assigned through the Weapon property.
                    // Only then is the planting treated as done by the player.
                    if (Weapon != null)
                    {
                        _activationCooldown = ACTIVATION_COOLDOWN_ADDED_CHECKPOINT;
                        _wasDisabledByPlayer = true;
                        _fsm.ChangeState((byte)States.Disabled);
                    }
                    break;
            }
        }

        public virtual void StateDisabled(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    _weaponRenderer.Visible = true;
                    // Entering Disabled shows the planted weapon rotated by Pi, which the clipping
                    // in Render relies on.
                    _weaponRenderer.Rotation = MathHelper.Pi;
                    // Effects play only when a player planted the weapon. Entering Disabled by any
                    // other path skips them but still registers with the stage.
                    if (_wasDisabledByPlayer)
                    {
                        AudioManager.Singleton.PlaySound(ActivateSound, -1);
                        GameObjectPoolManager.Singleton.SpawnObject(
                            SWORD_PLANT_VFX_TEMPLATE,
                            new Microsoft.Xna.Framework.Vector3(
                                Position.X, 
                                BodyComponent.GetCollisionAtWorldPos().Top + SWORD_PLANT_CROP_Y, 
                                0));
                        Scene2d.Active.ApplyGeneralCameraShake(new Microsoft.Xna.Framework.Vector2(5, 5), ACTIVATION_COOLDOWN_REMOVED_CHECKPOINT);
                    }

                    Stage stage = ContextManager.Singleton.CurrentContext as Stage;
                    if (stage != null)
                    {
                        // Registers this checkpoint with the current Stage. Activate's removal
                        // path pairs this with DeactivateCheckpoint.
                        stage.ActivateCheckpoint(this);
                    }
                    break;
                case FSM.StateStep.Tick:
                    // Same readiness and detection logic as Idle, so the paladin can come back to
                    // remove the weapon.
                    _activationCooldown -= deltaTime;

                    if (_detectedPaladin == null)
                    {
                        _timeSinceLastPaladin += deltaTime;
                    }
                    else
                    {
                        _timeSinceLastPaladin = 0;
                    }

                    if (_activationCooldown <= 0
                        || _timeSinceLastPaladin >= ACTIVATION_COOLDOWN_CLEAR_MIN_TIME_SINCE_LAST_PALADIN)
                    {
                        _activationReady = true;
                    }

                    if (_detectedPaladin != null && CanActivate(_detectedPaladin))
                    {
                        _detectedPaladin.AddActivationTarget(this);
                    }
                    _detectedPaladin = null;
                    break;
                case FSM.StateStep.Exit:
                    _detectedPaladin = null;
                    // The field is cleared without going through the Weapon setter, so the
                    // renderer keeps its weapon for the post-removal flash.
                    _weapon = null;
                    break;
            }
        }

    }
}
