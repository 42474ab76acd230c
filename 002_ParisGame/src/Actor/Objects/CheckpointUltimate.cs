/*
 * Turns a checkpoint into one that, once enough spirits have been released in Story mode, stages
 * an ultimate weapon appearing and then holds it for the player. OnEnterScene, or the
 * SpawnUltimateSword cheat, sends the state machine to SpiritsAppear. That state runs particles
 * and a looping sound for AppearDuration, WeaponAppear then plays the presentation animation, and
 * WeaponReady loads the weapon and waits for the scene's Spirit before switching to the base
 * Disabled state. While _containsUltimateWeapon is set, a WeaponAddedEquipped message records the
 * pickup in player 0's save, under the remixed or classic flag picked by IsRemixed.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Data;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Scene;
using Paris.Engine.System;
using Paris.Game.Combat;
using Paris.Game.Data;
using Paris.Game.System;
using Paris.System.FSM;
using System.ComponentModel;
using System.Linq;
using Paris.Game.HUD;

namespace Paris.Game.Actor.Objects
{
    public class CheckpointUltimate : Checkpoint
    {
        #region FSM Types
        /// <summary>
        /// Values start at 3 and are passed to _fsm.ChangeState as bytes. AddStates registers the
        /// three handlers right after base.AddStates, in the same order as these values.
        /// </summary>
        private enum UltimateStates : int
        {
            SpiritsAppear = 3,
            WeaponAppear,
            WeaponReady
        }
        #endregion

        /// <summary>
        /// Written to _activationCooldown when WeaponReady hands over to Disabled.
        /// </summary>
        private const float ACTIVATION_COOLDOWN_GOT_ULTIMATE_WEAPON = 0.3f;

        #region Fields
        /// <summary>
        /// Built and stopped in Init and restarted on entering SpiritsAppear, so it only emits
        /// during that state.
        /// </summary>
        private ParticleFX _appearParticleFX = new ParticleFX();
        private AnimatedObject2d _weaponPresentationAnimator;
        private Spirit _spirit;
        /// <summary>
        /// Set on entering WeaponReady and cleared on Reset or on the first WeaponAddedEquipped
        /// message. It is the value ForceEquipWeapon reports to the base checkpoint.
        /// </summary>
        private bool _containsUltimateWeapon;
        #endregion

        #region Properties
        /// <summary>
        /// An empty ID makes OnEnterScene skip the whole spirit sequence, but the cheat path does
        /// not check it.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("If enough Spirits were released, the checkpoint will spawn this weapon.")]
        public WeaponID UltimateWeapon { get; set; } = new WeaponID();

        [ParticlePath]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Path for the particle system project before spawning the Ultimate Weapon")]
        public string AppearParticlePath { get; set; } = "";

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("")]
        public float AppearDuration { get; set; } = 2.5f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Priority for the Weapon Presentation animation")]
        public RenderPriorityID WeaponPresentationPriority { get; set; } = new RenderPriorityID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("")]
        public SoundID SpiritsAppearSoundLoop { get; set; } = new SoundID("FoeAnubisSpellCharge");

        [AnimationPath]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Animation Set")]
        public virtual string WeaponPresentationAnimationSet
        {
            // Reports "" when no animator exists yet, for example after Uninit has released it.
            get { return _weaponPresentationAnimator == null ? "" : _weaponPresentationAnimator.AnimationSetPath; }
            // The setter creates the animator on first use. It initializes it at once only in the
            // editor; in game, Init does that, so the set path must come before Init.
            set
            {
                if (_weaponPresentationAnimator == null)
                {
                    _weaponPresentationAnimator = new AnimatedObject2d();
                }
                _weaponPresentationAnimator.AnimationSetPath = value;
                if (ContextManager.Singleton.EditorMode)
                {
                    _weaponPresentationAnimator.Init();
                }
            }
        }

        /// <summary>
        /// Picks which save counters and flags are used and which presentation animation plays.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("")]
        public bool IsRemixed { get; set; }

        protected override bool ForceEquipWeapon => _containsUltimateWeapon;
        #endregion

        public override void Init()
        {
            base.Init();
            
            _appearParticleFX.ParticleSystemProjectPath = AppearParticlePath;
            _appearParticleFX.Init();
            _appearParticleFX.StopEmitters();
            // Editor mode has already initialized the animator in the property setter, so only the
            // game path does it here.
            if (_weaponPresentationAnimator != null && !ContextManager.Singleton.EditorMode)
            {
                _weaponPresentationAnimator.Init();
            }
        }

        public override void Uninit()
        {
            base.Uninit();

            _appearParticleFX.Uninit();
            if (_weaponPresentationAnimator != null)
            {
                _weaponPresentationAnimator.Uninit();
                // Dropping the reference means a later set of WeaponPresentationAnimationSet
                // builds a fresh animator.
                _weaponPresentationAnimator = null;
            }
        }

        #region State Machine
        protected override void AddStates()
        {
            base.AddStates();
            _fsm.AddState(new FSM.State(StateSpiritsAppear));
            _fsm.AddState(new FSM.State(StateWeaponAppear));
            _fsm.AddState(new FSM.State(StateWeaponReady));
        }

        protected override void AddMessageLinks()
        {
            base.AddMessageLinks();
            LinkMessage((int)GameMessageType.CheatChanged);
            LinkMessage((int)GameMessageType.WeaponAddedEquipped);
        }

        public override void Reset()
        {
            base.Reset();
            // A reset checkpoint no longer counts as holding the ultimate weapon, so no pickup is
            // recorded until WeaponReady runs again.
            _containsUltimateWeapon = false;
            _appearParticleFX.Reset();
            _appearParticleFX.StopEmitters();
            if (_weaponPresentationAnimator != null)
            {
                _weaponPresentationAnimator.Reset();
                _weaponPresentationAnimator.Visible = false;
            }
            if (!ContextManager.Singleton.EditorMode)
            {
                // Uses the first Spirit in the scene. StateWeaponReady skips it when the scene
                // has none.
                _spirit = Scene.GetGameObjectsOfType<Spirit>().FirstOrDefault();
            }
        }

        /// <summary>
        /// Starts the sequence only when the weapon ID is set, the mode is Story, and player 0 has
        /// released enough spirits without having picked the weapon up yet. For example, with a
        /// setting of 10, a count of 10 or more starts it and 9 does not; once the matching
        /// picked-up flag is true it never starts again.
        /// </summary>
        public override void OnEnterScene()
        {
            base.OnEnterScene();
            if (!UltimateWeapon.IsEmpty)
            {
                if (GameInfo.Singleton.CurrentGameMode == GameMode.Story)
                {
                    bool check = false;
                    SaveGame save = (SaveGame)PlayerManager.Singleton.Players[0].Save;
                    if (IsRemixed)
                    {
                        check = save.SpiritsReleasedRemixed >= GameSettings.Singleton.SpiritsReleasedForUltimateSword && !save.HasPickedUpUltimateWeaponRemixed;
                    }
                    else
                    {
                        check = save.SpiritsReleasedClassic >= GameSettings.Singleton.SpiritsReleasedForUltimateSword && !save.HasPickedUpUltimateWeaponClassic;
                    }
                    if (check)
                    {
                        _fsm.ChangeState((byte)UltimateStates.SpiritsAppear);
                    }
                }
            }
        }

        public override void ProcessMessage(ParisObject sender, int messageType, Paris.Engine.Messaging.MessageExtraInfo param)
        {
            // The base checkpoint gets every message first; only the two types linked in
            // AddMessageLinks are handled here.
            base.ProcessMessage(sender, messageType, param);

            switch ((GameMessageType)messageType)
            {
                case GameMessageType.CheatChanged:
                    Paris.Engine.Menu.Control.CheatMessageExtraInfo cheatParam = param as Paris.Engine.Menu.Control.CheatMessageExtraInfo;
                    if (cheatParam != null)
                    {
                        // The cheat skips the save and game-mode checks of OnEnterScene and starts
                        // the sequence at once.
                        if (cheatParam.ID == (int)GameCheats.SpawnUltimateSword)
                        {
                            _fsm.ChangeState((byte)UltimateStates.SpiritsAppear);
                        }
                    }
                    break;
                case GameMessageType.WeaponAddedEquipped:
                    // The message's sender is not inspected. Clearing the flag right after saving
                    // means the pickup is recorded once per WeaponReady run.
                    if (_containsUltimateWeapon)
                    {
                        SaveGame save = (SaveGame)PlayerManager.Singleton.Players[0].Save;
                        if (IsRemixed)
                        {
                            save.HasPickedUpUltimateWeaponRemixed = true;
                        }
                        else
                        {
                            save.HasPickedUpUltimateWeaponClassic = true;
                        }

                        _containsUltimateWeapon = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Ticks the appear particles and counts down AppearDuration. With the default 2.5 seconds
        /// at 60 updates a second, it hands over to WeaponAppear after about 150 updates.
        /// </summary>
        public void StateSpiritsAppear(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    // Announces the sequence to all objects; WeaponReady's Leave sends the
                    // matching RELEASING_SPIRITS_DONE.
                    SendMessageAll((int)PGMessageType.RELEASING_SPIRITS);
                    _appearParticleFX.Reset();
                    _appearParticleFX.Position = Position + WeaponPlantOffset;
                    _appearParticleFX.StartEmitters();
                    _localTimer = AppearDuration;
                    break;
                case FSM.StateStep.Update:
                    _appearParticleFX.Tick(deltaTime);
                    // PlaySound is called on every update for as long as the state lasts, not once
                    // on Enter.
                    AudioManager.Singleton.PlaySound(SpiritsAppearSoundLoop);
                    _localTimer -= deltaTime;
                    if (_localTimer <= 0f)
                    {
                        _fsm.ChangeState((byte)UltimateStates.WeaponAppear);
                    }
                    break;
                case FSM.StateStep.Render:
                    _appearParticleFX.Render();
                    break;
            }
        }

        /// <summary>
        /// Shows the presentation animation at the weapon's plant point and waits for it to finish.
        /// Without an animator, the first update moves straight on to WeaponReady.
        /// </summary>
        public void StateWeaponAppear(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    if (_weaponPresentationAnimator != null)
                    {
                        _weaponPresentationAnimator.SetPosition(Position + WeaponPlantOffset);
                        _weaponPresentationAnimator.Visible = true;
                        // The remixed variant uses its own animation name, so the animation set
                        // must contain both "Appear" and "Appearremixed".
                        _weaponPresentationAnimator.CurrentAnimationName = IsRemixed ? "Appearremixed" : "Appear";
                        _weaponPresentationAnimator.Replay();
                    }
                    Scene2d.Active.ApplyGeneralCameraShake(new Vector2(7, 7), 0.1f);
                    break;
                case FSM.StateStep.Update:
                    if (_weaponPresentationAnimator != null)
                    {
                        _weaponPresentationAnimator.Tick(deltaTime);
                    }
                    if (_weaponPresentationAnimator == null || _weaponPresentationAnimator.Finished)
                    {
                        _fsm.ChangeState((byte)UltimateStates.WeaponReady);
                    }
                    break;
                case FSM.StateStep.Render:
                    if (_weaponPresentationAnimator != null && _weaponPresentationAnimator.Visible)
                    {
                        _weaponPresentationAnimator.Render(WeaponPresentationPriority.GetRenderPriority());
                    }
                    break;
                // Hides the animator so it is not drawn once the weapon itself is visible.
                case FSM.StateStep.Leave:
                    if (_weaponPresentationAnimator != null)
                    {
                        _weaponPresentationAnimator.Visible = false;
                    }
                    break;
            }
        }

        public void StateWeaponReady(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                // Loads the ultimate weapon into the base checkpoint and shows it rotated half a
                // turn, then starts the scene's Spirit if Reset found one.
                case FSM.StateStep.Enter:
                    Weapon = new Weapon(UltimateWeapon.GetWeaponInfo());
                    _containsUltimateWeapon = true;
                    _weaponRenderer.Visible = true;
                    _weaponRenderer.Rotation = ParisMath.PI;
                    _spirit?.Start();
                    break;
                case FSM.StateStep.Update:
                    // Holds here until the Spirit reports IsDone, or leaves on the first update
                    // when there is none. Clearing _wasDisabledByPlayer and setting the 0.3 second
                    // cooldown happen before the switch to Disabled.
                    if (_spirit == null || _spirit.IsDone)
                    {
                        _activationCooldown = ACTIVATION_COOLDOWN_GOT_ULTIMATE_WEAPON;
                        _wasDisabledByPlayer = false;
                        _fsm.ChangeState((byte)States.Disabled);
                    }
                    break;
                case FSM.StateStep.Leave:
                    SendMessageAll((int)PGMessageType.RELEASING_SPIRITS_DONE);
                    break;
            }
        }

        public override void StateDisabled(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateDisabled(stateStep, deltaTime);
        }
        #endregion
    }
}
