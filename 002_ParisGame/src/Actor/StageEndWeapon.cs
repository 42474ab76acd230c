/*
 * Plays the end-of-stage weapon reward as a scripted sequence run by a five-state machine. Reset
 * builds the Weapon from WeaponID and enters Appear, or Hover in the editor. Appear centers the
 * object on the first game camera, fades out any music, sends messages that start a boss intro,
 * override the camera and signal a pickup, and flies the weapon in on a shrinking spiral while a
 * flickering spin effect rotates it. Hover bobs it vertically, stops the spin and fades the spin
 * sound, then either goes to Done for an ending weapon or to Music, which gives the weapon to the
 * first player, and then to Fade, which releases the game. Appear, Hover and Music write
 * _animationOffset, which PostTick and Render add to Position2D for the weapon, the particles and
 * the spin effect.
 */
using Paris.Engine;
using Paris.Game.System;
using Paris.Engine.Data;
using Paris.Game.Combat;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Microsoft.Xna.Framework;
using Paris.System.FSM;
using Paris.Engine.Scene;
using System.Xml.Serialization;
using Paris.Engine.Audio;
using Paris.Engine.Messaging;
using System.Linq;
using System;
using Paris.Engine.System;
using System.ComponentModel;
using Paris.Game.HUD;

namespace Paris.Game.Actor
{
    public class StageEndWeapon : GameObject2d
    {
        private WeaponID _weaponID = new WeaponID();
        private WeaponRenderer _weaponRenderer = new WeaponRenderer();
        private ParticleFX _idleParticleFX = new ParticleFX();
        private FSM _fsm = new FSM();

        /// <summary>
        /// Separate spin effect; its frame changes drive the weapon's visibility and rotation in
        /// UpdateSpin.
        /// </summary>
        private AnimatedObject2d _spinAnimator = new AnimatedObject2d();

        public const string PROJECT_TEMPLATE = @"Weapons\StageEndWeapon";

        public static readonly Vector2 IDLE_OFFSET = new Vector2(0, 0);
        private const float SFX_WEAPON_SPIN_AND_HOVER_DURATION = 7.767f;
        private const float SFX_SPIN_FADE_TIME = 0.3f;
        /// <summary>
        /// Offset from Position2D used to place the weapon renderer, particles and spin effect.
        /// UpdateAnimationOffset sets it in Appear and UpdateHover sets it afterwards.
        /// </summary>
        private Vector2 _animationOffset = Vector2.Zero;
        private const float APPEAR_SOUND_DELAY = 1.250f;
        private const float APPEAR_DURATION = 5f;
        private const float HOVER_STOP_SPIN_TIME = 0.3f;
        private const float HOVER_DURATION = 4.3170004f;
        private const float APPEAR_ROTATION_RATE = 6f;
        private const float HOVER_RATE = 3f;
        private const float HOVER_INTENSITY = 5f;
        private const float HOVER_STOP_HOVER_TIME = 4.1f;
        private const float HOVER_START_OUTRO_TRANSITION_TIME = 3.8f;
        private const float MUSIC_FILE_DURATION_BEFORE_FADE = 3.4f;

        private Weapon _weapon;

        /// <summary>
        /// True when the weapon shows on the current spin frame; Hover stops the spin only on a
        /// frame where this is true and the rotation is back at 0.
        /// </summary>
        private bool _spinWeaponVisible = false;
        private bool _hasPlayedSound = false;
        /// <summary>
        /// Null until Hover stops the spin; after that it counts down the seconds left in the
        /// spin-sound fade.
        /// </summary>
        private float? _spinSoundFadeOutTimer = null;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Path for the particle system project when idling")]
        [ParticlePath]
        public string IdleParticlePath { get; set; } = "";


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("Starting Weapon ID")]
        public WeaponID WeaponID
        {
            get => _weaponID;
            // In the editor the weapon is rebuilt on every change so the preview follows the
            // chosen ID; at runtime it is rebuilt in Reset.
            set
            {
                _weaponID = value;

                if (global::Paris.Engine.Context.ContextManager.Singleton.EditorMode)
                    OnWeaponIDChanged();
            }
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID WeaponAppearSound { get; set; } = new SoundID("StageEndSwordAppear");
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID WeaponSpinSound { get; set; } = new SoundID("StageEndSwordSpin");
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID WeaponFloatSound { get; set; } = new SoundID("StageEndSwordFloat");

        [XmlIgnore]
        [Browsable(false)]
        public bool IsEndingWeapon { get; set; } = false;

        public Weapon Weapon
        {
            get => _weapon;
            set
            {
                // Set together so the renderer draws the same Weapon this property holds.
                _weapon = value;
                _weaponRenderer.Weapon = value;
            }
        }

        /// <summary>
        /// Only the IsEndingWeapon path reaches Done; the Music path ends in Fade, where this stays
        /// false.
        /// </summary>
        public bool IsDone => _fsm.IsInState((byte)States.Done);

        public override void Init()
        {
            _fsm.Init();
            {
                _spinAnimator.AnimationSetPath = @"2d\Animations\FX\WeaponSpin\WeaponSpin";
                _spinAnimator.Init();
            }
            _weaponRenderer.Init();

            {
                _idleParticleFX.ParticleSystemProjectPath = IdleParticlePath;
                _idleParticleFX.Init();
                // Emitters stay off after Init; Reset turns them on.
                _idleParticleFX.StopEmitters();
            }

            // The handlers are added only while Initialized is false.
            if (!Initialized)
                AddStates();

            base.Init();
        }

        public override void Uninit()
        {
            base.Uninit();
            _fsm.Uninit();
            _weaponRenderer.Uninit();
            _idleParticleFX.Uninit();
        }

        enum States
        {
            Appear,
            Hover,
            Music,
            Fade,
            Done
        }

        void AddStates()
        {
            _fsm.AddState(new FSM.State(StateAppear));
            _fsm.AddState(new FSM.State(StateHover));
            _fsm.AddState(new FSM.State(StateMusic));
            _fsm.AddState(new FSM.State(StateFade));
            _fsm.AddState(new FSM.State(StateDone));
        }

        public void OnWeaponIDChanged()
        {
            if (global::Paris.Engine.Context.ContextManager.Singleton.EditorMode)
            {
                var weaponInfo = WeaponID.GetWeaponInfo();
                // If WeaponID yields no info, the previous Weapon is kept.
                if (weaponInfo != null)
                    Weapon = new Weapon(weaponInfo);
            }
        }

        public override void Reset()
        {
            base.Reset();

            IsEndingWeapon = false;

            _weaponRenderer.Reset();
            _spinAnimator.Reset();

            // Both branches build the Weapon from WeaponID the same way; the editor path goes
            // through OnWeaponIDChanged, which checks editor mode again.
            if (global::Paris.Engine.Context.ContextManager.Singleton.EditorMode)
                OnWeaponIDChanged();
            else
            {
                var weaponInfo = WeaponID.GetWeaponInfo();
                if (weaponInfo != null)
                    Weapon = new Weapon(weaponInfo);
            }

            _appearTimer = 0f;
            _appearAngle = 0f;
            _hoverTimer = 0f;

            _idleParticleFX.Reset();
            _idleParticleFX.StartEmitters();

            // The editor skips the fly-in and starts in Hover, so the weapon is previewed in
            // place.
            if (GameContextManager.Singleton.EditorMode)
                _fsm.SetState((byte)States.Hover);
            else
                _fsm.SetState((byte)States.Appear);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            _fsm.Tick(deltaTime);
            _idleParticleFX.Tick(deltaTime);
            _spinAnimator.Tick(deltaTime);
        }

        public override void PostTick(float deltaTime)
        {
            base.PostTick(deltaTime);
            _fsm.PostTick(deltaTime);
            // The offset is applied after the state machine's PostTick, so the particles and
            // weapon use the offset written this frame.
            _idleParticleFX.Position2D = Position2D + _animationOffset;
            _idleParticleFX.PostTick(deltaTime);

            _weaponRenderer.Position2D = Position2D + _animationOffset;
        }

        public override void Render()
        {
            base.Render();

            var pos = Position2D + _animationOffset;
            // Particles are drawn only with a weapon; the spin effect is drawn whenever it is
            // visible.
            if (Weapon != null)
            {
                _weaponRenderer.Position2D = pos;
                _weaponRenderer.Render(GetRenderPriority());

                _idleParticleFX.Position = _weaponRenderer.Position2D.ToVector3();
                _idleParticleFX.Render();
            }

            if (_spinAnimator.Visible)
            {
                _spinAnimator.SetPosition(pos);
                _spinAnimator.Render(GetRenderPriority());
            }
        }

        private float _appearTimer = 0f;
        private float _appearAngle = 0f;
        private void UpdateAnimationOffset()
        {
            // alpha rises linearly from 0 at the start of Appear to 1 at APPEAR_DURATION (5 s).
            float alpha = ParisMath.Clamp(_appearTimer / APPEAR_DURATION, 0, 1);

            // The offset points along _appearAngle plus 3π/4, is scaled per axis by the game
            // resolution times 1.2, and shrinks to zero as alpha reaches 1. At 2.5 s it is 0.6
            // times the resolution; at 5 s the weapon sits on Position2D.
            _animationOffset = ((ParisMath.Vector2FromAngle(_appearAngle + MathHelper.Pi * 0.75f)) * EngineSettings.Singleton.GameResolution * 1.2f) * (1f - alpha);
        }

        private void StartSpin()
        {
            // Puts the weapon upright and visible; UpdateSpin then toggles both from the spin
            // frames.
            _spinAnimator.Visible = true;
            _spinAnimator.Replay();

            _spinWeaponVisible = true;
            _weaponRenderer.Rotation = 0;
            _weaponRenderer.Visible = true;
        }

        private void StopSpin()
        {
            _spinWeaponVisible = false;
            // Hiding the spin effect also stops Hover from calling UpdateSpin, leaving the weapon
            // upright and visible.
            _spinAnimator.Visible = false;
            _weaponRenderer.Rotation = 0;
            _weaponRenderer.Visible = true;
        }

        private float _hoverTimer = 0f;
        private void UpdateHover()
        {
            // While _hoverTimer is below HOVER_STOP_HOVER_TIME (4.1 s), the bob amplitude is
            // HOVER_INTENSITY (5).
            float alpha = _hoverTimer < HOVER_STOP_HOVER_TIME ?
                HOVER_INTENSITY :
                1f - ParisMath.Clamp((_hoverTimer - HOVER_STOP_HOVER_TIME) / -0.29999995f, 0, 1);

            // Vertical-only bob at HOVER_RATE rad/s: at 0.5 s, sin(1.5) ≈ 0.997 times 5 gives an
            // offset of about 5.
            _animationOffset = (float)(Math.Sin(_hoverTimer * HOVER_RATE)) * alpha * Vector2.UnitY;
        }

        private void UpdateSpin(float deltaTime)
        {
            // Acts only on ticks where the spin animation has moved to a new frame, so the
            // rotation speed follows its frame rate, not deltaTime.
            if (_spinAnimator.HasJustChangedFrame)
            {
                //quiet spin animation, flickering
                _spinWeaponVisible = _spinAnimator.CurrentFrameID % 2 == 0;
                _weaponRenderer.Visible = _spinWeaponVisible;

                if (_spinWeaponVisible)
                {
                    // A quarter turn per visible frame; once the rotation reaches 2π it wraps to
                    // exactly 0, the upright pose Hover waits for.
                    _weaponRenderer.Rotation += MathHelper.PiOver2;
                    if (_weaponRenderer.Rotation >= MathHelper.TwoPi)
                        _weaponRenderer.Rotation = 0;
                }

            }
        }

        private void StateAppear(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    {
                        // The fly-in converges on the first game camera's center plus IDLE_OFFSET.
                        var camera = Scene2d.Active.GameCameras[0];
                        Position2D = camera.CenterPos + IDLE_OFFSET;
                    }

                    //check if music is playing
                    if (AudioManager.Singleton.IsMusicPlaying)
                        AudioManager.Singleton.StopMusic(1.5f); //fade quickly out so playing as weapon appears

                    //block game and start faking a boss fight

                    SendMessageAll(GameMessageType.BossIntroStart);
                    SendMessageAll(GameMessageType.CameraOverride, new CameraOverrideMessageInfo() { Target = null, CameraOffset=Scene2d.Active.GameCameras[0].FollowOffset, OverrideDuration = 30f }); //Force player to go to the center of the camera
                    SendMessageAll(GameMessageType.Pickup);

                    _appearTimer = 0;
                    // Starts the spiral at π/8, so the first offset points along π/8 + 3π/4 =
                    // 7π/8.
                    _appearAngle = MathHelper.PiOver4 * 0.5f;
                    _hasPlayedSound = false;
                    UpdateAnimationOffset();

                    StartSpin();
                    break;

                case FSM.StateStep.Tick:
                    {
                        _appearTimer += deltaTime;
                        // The angle falls by 6 rad/s, just under one turn per second, while the
                        // radius shrinks.
                        _appearAngle -= deltaTime * APPEAR_ROTATION_RATE;
                        UpdateAnimationOffset();

                        UpdateSpin(deltaTime);

                        // The appear sound plays once, on the first tick past 1.25 s; the spin
                        // sound is re-played on every tick after that one and never before it.
                        if (_appearTimer > APPEAR_SOUND_DELAY && !_hasPlayedSound)
                        {
                            AudioManager.Singleton.PlaySound(WeaponAppearSound);
                            _hasPlayedSound = true;
                        }
                        else if (_hasPlayedSound)
                        {
                            AudioManager.Singleton.PlaySound(WeaponSpinSound); //Must play each frame because AudioManager automatically stops sounds
                        }


                        // Hover starts after 5 s, when the offset has reached zero.
                        if (_appearTimer >= APPEAR_DURATION)
                            _fsm.ChangeState((byte)States.Hover);
                    }
                    break;
            }
        }

        private void StateHover(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    _hoverTimer = 0;
                    _spinSoundFadeOutTimer = null;
                    break;

                case FSM.StateStep.Tick:
                    // Once the spin stops, the spin sound is re-played only while fade time
                    // remains, at a volume scaled by the time left: with 0.15 s of 0.3 s left it
                    // plays at half of FinalSoundVolume.
                    if (_spinSoundFadeOutTimer.HasValue)
                    {
                        _spinSoundFadeOutTimer -= deltaTime;
                        var sfx = AudioManager.Singleton.GetSFX(WeaponSpinSound);
                        if (_spinSoundFadeOutTimer > 0 && sfx != null)
                        {
                            AudioManager.Singleton.PlaySound(WeaponSpinSound);
                            sfx.Volume = AudioManager.Singleton.FinalSoundVolume * (_spinSoundFadeOutTimer.Value / SFX_SPIN_FADE_TIME);
                        }
                    }
                    else
                    {
                        AudioManager.Singleton.PlaySound(WeaponSpinSound);
                    }


                    _hoverTimer += deltaTime;
                    UpdateHover();

                    // SFX_SPIN_FADE_TIME also serves as the minimum hover time before the spin may
                    // stop. The stop waits for a visible, upright frame, and StopSpin clears
                    // _spinWeaponVisible, so this block runs once per Hover.
                    if (_hoverTimer >= SFX_SPIN_FADE_TIME && _weaponRenderer.Rotation == 0 && _spinWeaponVisible)
                    {
                        StopSpin();
                        _spinSoundFadeOutTimer = SFX_SPIN_FADE_TIME;
                        AudioManager.Singleton.PlaySound(WeaponFloatSound);
                    }

                    if (_spinAnimator.Visible)
                        UpdateSpin(deltaTime);

                    if (_hoverTimer >= HOVER_DURATION)
                    {
                        if (IsEndingWeapon)
                            _fsm.ChangeState((byte)States.Done);
                        else
                        {
                            _fsm.ChangeState((byte)States.Music);
                        }
                    }
                    break;

                case FSM.StateStep.Exiting:
                    // Restores the spin sound's volume lowered by the fade, and stops the spin if
                    // it was still running when Hover ended.
                    var swordSound = AudioManager.Singleton.GetSFX(WeaponSpinSound);
                    if (swordSound != null)
                        swordSound.Volume = 1;

                    StopSpin();
                    break;
            }
        }

        /// <summary>
        /// Counts time since Music began, while _hoverTimer keeps running on from Hover so the bob
        /// continues without a jump.
        /// </summary>
        private float _musicTimer = 0f;
        private void StateMusic(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    _musicTimer = 0;
                    GameInfo.Singleton.PlayMusic("Panzer_Level_Complete", false, false, 1f);

                    //Give weapon to Player 1
                    ((SaveGame)PlayerManager.Singleton.Players.FirstOrDefault().Save).Inventory.AddWeapon(_weapon, false);

                    // Cheer is requested for the Squire and Victory for the Paladin, both with
                    // OnlyIfActive set.
                    SendMessageAll(GameMessageType.CutscenePlayerAnimationRequested, new CutscenePlayerAnimationRequestedMessageInfo() { PlayerType = PlayerType.Squire, OnlyIfActive = true, AnimationName = "Cheer", ShouldLoop = true, LoopDuration = 0 });
                    SendMessageAll(GameMessageType.CutscenePlayerAnimationRequested, new CutscenePlayerAnimationRequestedMessageInfo() { PlayerType = PlayerType.Paladin, OnlyIfActive = true, AnimationName = "Victory", ShouldLoop = true, LoopDuration = 0 });

                    break;

                case FSM.StateStep.Tick:
                    _hoverTimer += deltaTime;
                    UpdateHover();

                    _musicTimer += deltaTime;
                    // Fade begins after MUSIC_FILE_DURATION_BEFORE_FADE (3.4 s) of music.
                    if (_musicTimer >= MUSIC_FILE_DURATION_BEFORE_FADE)
                        _fsm.ChangeState((byte)States.Fade);
                    break;
            }
        }

        private void StateFade(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    // Releases the game from the custom boss fight that StateAppear started and
                    // starts the HUD's stage-end outro. Only the Music path reaches this.
                    SendMessageAll(GameMessageType.BossIntroEnd);
                    SendMessageAll(GameMessageType.WeaponOutroTransition);
                    break;

                // Fade has no exit, so the object stays here once the outro has been triggered.
                case FSM.StateStep.Tick:
                    break;
            }
        }
        /// <summary>
        /// Done only marks completion for IsDone, and Hover enters it only when IsEndingWeapon is
        /// true.
        /// </summary>
        private void StateDone(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    break;

                case FSM.StateStep.Tick:
                    break;

                case FSM.StateStep.Exiting:
                    break;
            }
        }

    }
}
