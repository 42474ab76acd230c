// Stand-in for the game's engine, which is not part of this code.
// AnimatedObject2d: plays the animations of an animation set over time: frames advance by their
// durations, animations finish (a looping one for the tick on which it starts a new cycle), frame
// messages are sent, boxes are those of the current frame.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Frame = Paris.Engine.Graphics.Animations.AnimatedObject2dData.Frame;
using Animation = Paris.Engine.Graphics.Animations.AnimatedObject2dData.Animation;

namespace Paris.Engine.Graphics.Animations
{
    public class AnimatedObject2d
    {
        public enum BlinkTypes
        {
            Normal,
            Dying,
            OncePerAnimationFrame,
            Both,
        }

        private string _animationSetPath;
        private int _animationID;
        private int _frameID;

        public AnimatedObject2dData AnimationData { get; set; }
        public bool Visible { get; set; } = true;
        public bool Paused { get; set; }
        /// <summary>The animation has played to its end; a looping one only for the tick on which it begins its next cycle.</summary>
        public bool Finished { get; private set; }
        public bool IsPlayingReversed { get; private set; }
        public bool HasJustChangedFrame { get; private set; }
        public float PlaySpeed { get; set; } = 1f;
        /// <summary>Seconds already spent on the current frame.</summary>
        public float Delay { get; set; }
        public Vector2 Position2D { get; set; }
        public float Rotation { get; set; }
        public float Scale { get; set; } = 1f;
        public bool HorizontalFlipped { get; set; }
        public bool VerticalFlipped { get; set; }
        public Color AnimColor { get; set; } = Color.White;
        public int CurrentAnimationTextureID { get; set; }
        public bool AudioMessageEnabled { get; set; } = true;
        public BlinkTypes BlinkType { get; set; }
        /// <summary>Seconds of blinking left.</summary>
        public float BlinkTime { get; set; }

        /// <summary>Raised for each string message of a frame the animation enters.</summary>
        public event EventHandler<AnimMessageEventArgs> AnimMessageTriggered;
        public Action AnimationFinishedCallback;
        public Action<string> AnimationMessageCallback;

        /// <summary>-1 when facing left (flipped), 1 when facing right.</summary>
        public float HorizontalValue
        {
            get { return HorizontalFlipped ? -1f : 1f; }
        }

        public bool IsBlinking
        {
            get { return BlinkTime > 0f; }
        }

        /// <summary>Content path of the animation set; setting another path loads that set and starts its first animation.</summary>
        public string AnimationSetPath
        {
            get { return _animationSetPath; }
            set
            {
                if (value == _animationSetPath && AnimationData != null)
                {
                    return;
                }
                _animationSetPath = value;
                AnimationData = null;
                LoadAnimationSet();
                _animationID = 0;
                Restart();
            }
        }

        public int AnimationCount
        {
            get { return AnimationData != null ? AnimationData.Animations.Count : 0; }
        }

        public Animation CurrentAnimation
        {
            get { return AnimationData != null && _animationID >= 0 && _animationID < AnimationData.Animations.Count ? AnimationData.Animations[_animationID] : null; }
        }

        public Frame CurrentFrame
        {
            get { return AnimationData != null ? AnimationData.GetFrame(_animationID, _frameID) : null; }
        }

        public int CurrentAnimationFrameCount
        {
            get { return CurrentAnimation != null ? CurrentAnimation.Frames.Count : 0; }
        }

        /// <summary>Changing the animation starts it from its first frame.</summary>
        public int CurrentAnimationID
        {
            get { return _animationID; }
            set
            {
                if (value != _animationID)
                {
                    _animationID = value;
                    Restart();
                }
            }
        }

        public string CurrentAnimationName
        {
            get { return CurrentAnimation != null ? CurrentAnimation.Name : ""; }
            set
            {
                int index = GetAnimationByName(value);
                if (index >= 0)
                {
                    CurrentAnimationID = index;
                }
            }
        }

        /// <summary>Setting the frame starts it afresh (its time from 0) and lets a finished animation play on.</summary>
        public int CurrentFrameID
        {
            get { return _frameID; }
            set
            {
                int count = CurrentAnimationFrameCount;
                _frameID = count > 0 ? Math.Clamp(value, 0, count - 1) : 0;
                Delay = 0f;
                Finished = false;
            }
        }

        public void Load(string animationSetPath)
        {
            AnimationSetPath = animationSetPath;
            Reset();
        }

        /// <summary>Loads the animation set named by AnimationSetPath (when not loaded yet) and starts its first animation.</summary>
        public void Init()
        {
            if (AnimationData == null)
            {
                LoadAnimationSet();
            }
            Reset();
        }

        private void LoadAnimationSet()
        {
            if (!string.IsNullOrEmpty(_animationSetPath) && ContextManager.Singleton != null)
            {
                AnimationData = ContextManager.Singleton.LoadContent<AnimatedObject2dData>(_animationSetPath);
                if (AnimationData != null)
                {
                    AnimationData.Init();
                }
            }
        }

        public void Uninit()
        {
        }

        public void Reset()
        {
            _animationID = 0;
            Paused = false;
            PlaySpeed = 1f;
            BlinkTime = 0f;
            Restart();
        }

        /// <summary>Plays the current animation again from its first frame.</summary>
        public void Replay()
        {
            Restart();
        }

        /// <summary>Plays the current animation backwards, from the current frame to the first.</summary>
        public void PlayReversed()
        {
            IsPlayingReversed = true;
            Finished = false;
            Delay = 0f;
        }

        public void Play(string name, bool keepFrame, float speed)
        {
            int frame = _frameID;
            float delay = Delay;
            int index = GetAnimationByName(name);
            if (index >= 0)
            {
                CurrentAnimationID = index;
            }
            if (keepFrame)
            {
                CurrentFrameID = frame;
                Delay = delay;
            }
            else
            {
                Restart();
            }
            PlaySpeed = speed;
        }

        private void Restart()
        {
            _frameID = 0;
            Delay = 0f;
            Finished = false;
            IsPlayingReversed = false;
            HasJustChangedFrame = true;
            SendFrameMessages();
        }

        public void SetPosition(Vector2 position)
        {
            Position2D = position;
        }

        public void SetPosition(Vector3 position)
        {
            Position2D = new Vector2(position.X, position.Y);
        }

        /// <summary>Advances the animation by deltaTime seconds (times PlaySpeed).</summary>
        public void Tick(float deltaTime)
        {
            HasJustChangedFrame = false;
            if (BlinkTime > 0f)
            {
                BlinkTime = Math.Max(0f, BlinkTime - deltaTime);
            }
            Animation animation = CurrentAnimation;
            // A looping animation is finished for the one tick on which it has come back to its first frame.
            if (Finished && animation != null && animation.CycleOnLastFrame && !IsPlayingReversed)
            {
                Finished = false;
            }
            if (Paused || Finished || animation == null || animation.Frames.Count == 0)
            {
                return;
            }
            Delay += deltaTime * PlaySpeed;
            // Frames of no duration are passed at once; a loop of them all stops after one round.
            int steps = 0;
            while (steps++ <= animation.Frames.Count && Delay >= animation.Frames[_frameID].Duration)
            {
                Delay -= animation.Frames[_frameID].Duration;
                // A frame message may have changed the animation: then it starts afresh.
                if (!NextFrame(animation) || CurrentAnimation != animation)
                {
                    break;
                }
            }
        }

        private bool NextFrame(Animation animation)
        {
            int last = animation.Frames.Count - 1;
            bool atEnd = IsPlayingReversed ? _frameID == 0 : _frameID == last;
            if (atEnd)
            {
                if (animation.CycleOnLastFrame && !IsPlayingReversed)
                {
                    _frameID = 0;
                    Finished = true;
                }
                else
                {
                    Finished = true;
                    Delay = 0f;
                    if (AnimationFinishedCallback != null)
                    {
                        AnimationFinishedCallback();
                    }
                    return false;
                }
            }
            else
            {
                _frameID += IsPlayingReversed ? -1 : 1;
            }
            HasJustChangedFrame = true;
            SendFrameMessages();
            return true;
        }

        private void SendFrameMessages()
        {
            Frame frame = CurrentFrame;
            if (frame == null)
            {
                return;
            }
            foreach (AnimationMessage message in frame.Messages)
            {
                AnimationAudioMessage audio = message as AnimationAudioMessage;
                AnimationStringMessage text = message as AnimationStringMessage;
                if (audio != null)
                {
                    if (AudioMessageEnabled && AudioManager.Singleton != null)
                    {
                        AudioManager.Singleton.PlaySound(new SoundID(audio.SoundFilename));
                    }
                }
                else if (text != null)
                {
                    if (AnimMessageTriggered != null)
                    {
                        AnimMessageTriggered(this, new AnimMessageEventArgs(text.Data));
                    }
                    if (AnimationMessageCallback != null)
                    {
                        AnimationMessageCallback(text.Data);
                    }
                }
            }
        }

        public int GetAnimationByName(string name)
        {
            return AnimationData != null ? AnimationData.GetAnimationIndex(name) : -1;
        }

        public bool TryGetAnimationByName(string name, out int animationID)
        {
            animationID = GetAnimationByName(name);
            return animationID >= 0;
        }

        public bool HasAnimationByName(string name)
        {
            return GetAnimationByName(name) >= 0;
        }

        /// <summary>Seconds the animation lasts, one play through.</summary>
        public float GetAnimationDuration(int animationID)
        {
            return AnimationData != null && animationID >= 0 && animationID < AnimationData.Animations.Count ? AnimationData.Animations[animationID].Duration : 0f;
        }

        // Boxes and anchors: stored relative to the object facing right; here turned to world space.

        private Vector2 ToWorld(Vector2 point)
        {
            if (HorizontalFlipped)
            {
                point.X = -point.X;
            }
            if (VerticalFlipped)
            {
                point.Y = -point.Y;
            }
            return Position2D + point * Scale;
        }

        private Rectangle ToWorld(Rectangle box, bool global)
        {
            float x = HorizontalFlipped ? -box.Right : box.X;
            float y = VerticalFlipped ? -box.Bottom : box.Y;
            Vector2 origin = global ? Position2D : Vector2.Zero;
            return new Rectangle((int)Math.Floor(origin.X + x * Scale), (int)Math.Floor(origin.Y + y * Scale), (int)(box.Width * Scale), (int)(box.Height * Scale));
        }

        public int GetAttackBoxCount()
        {
            Frame frame = CurrentFrame;
            return frame != null ? frame.AttackBoxes.Count : 0;
        }

        public Rectangle GetAttackBox(int index)
        {
            return ToWorld(CurrentFrame.AttackBoxes[index].Box, true);
        }

        public int GetVulnerabilityBoxCount()
        {
            Frame frame = CurrentFrame;
            return frame != null ? frame.VulnerabilityBoxes.Count : 0;
        }

        public Rectangle GetVulnerabilityBox(int index)
        {
            return ToWorld(CurrentFrame.VulnerabilityBoxes[index].Box, true);
        }

        public Vector2 GetAnchorPoint(int index)
        {
            Frame frame = CurrentFrame;
            return frame != null && index >= 0 && index < frame.AnchorPoints.Count ? ToWorld(frame.AnchorPoints[index].Point) : Position2D;
        }

        /// <summary>World position of the current frame's anchor of that name; position is left as it is when there is none.</summary>
        public bool TryGetAnchorPointByName(string name, ref Vector2 position)
        {
            Frame frame = CurrentFrame;
            AnimatedObject2dData.AnchorPoint anchor;
            if (frame == null || !frame.AnchorPointsByName.TryGetValue(name, out anchor))
            {
                return false;
            }
            position = ToWorld(anchor.Point);
            return true;
        }

        /// <summary>The anchor of that name in the first frame of the animation that has one (relative, facing right).</summary>
        public Vector2 FindAnimationFirstAnchor(int animationID, string name)
        {
            if (AnimationData != null && animationID >= 0 && animationID < AnimationData.Animations.Count)
            {
                foreach (Frame frame in AnimationData.Animations[animationID].Frames)
                {
                    AnimatedObject2dData.AnchorPoint anchor;
                    if (frame.AnchorPointsByName.TryGetValue(name, out anchor))
                    {
                        return anchor.Point;
                    }
                }
            }
            return Vector2.Zero;
        }

        /// <summary>The area all attack boxes of an animation's frames cover, as drawn (facing right): the game mirrors it by facing.</summary>
        public Rectangle GetAttackBoxReach(int animationID)
        {
            Rectangle reach = Rectangle.Empty;
            if (AnimationData == null || animationID < 0 || animationID >= AnimationData.Animations.Count)
            {
                return reach;
            }
            foreach (Frame frame in AnimationData.Animations[animationID].Frames)
            {
                foreach (AnimatedObject2dData.HitBox box in frame.AttackBoxes)
                {
                    reach = reach.IsEmpty ? box.Box : Rectangle.Union(reach, box.Box);
                }
            }
            return reach;
        }

        /// <summary>Rectangle the frame's picture covers, around the object (global: in world space).</summary>
        public Rectangle GetFrameRect(int animationID, int frameID, bool global)
        {
            Frame frame = AnimationData != null ? AnimationData.GetFrame(animationID, frameID) : null;
            if (frame == null)
            {
                return Rectangle.Empty;
            }
            return ToWorld(new Rectangle((int)frame.Pos.X, (int)frame.Pos.Y, frame.Rect.Width, frame.Rect.Height), global);
        }

        /// <summary>Rectangle the current frame's picture covers, in world space (around the animator's position, which
        /// its object keeps in step; synchPosition asks for that position, so it changes nothing here).</summary>
        public Rectangle GetCurrentFrameRect(bool synchPosition = false)
        {
            return GetFrameRect(_animationID, _frameID, true);
        }

        // Drawing: the stand-in renderer draws nothing.

        public void Render()
        {
        }

        public void Render(float renderPriority)
        {
        }

        public void Render(float renderPriority, int animationID, int frameID)
        {
        }

        public void Render(float renderPriority, int animationID, int frameID, int textureID, Color color)
        {
        }

        public void Render(Vector2 position, float renderPriority, int animationID, int frameID, int textureID, bool horizontalFlipped, bool verticalFlipped, Color color)
        {
        }

        // Recorder packets: the state a replay needs to show the same frame.

        public void WritePacket(BinaryWriter writer)
        {
            writer.Write(_animationID);
            writer.Write(_frameID);
            writer.Write(Delay);
            writer.Write(HorizontalFlipped);
            writer.Write(VerticalFlipped);
            writer.Write(Visible);
            writer.Write(CurrentAnimationTextureID);
            writer.Write(Rotation);
            writer.Write(AnimColor.PackedValue);
        }

        public void ReadPacket(BinaryReader reader)
        {
            CurrentAnimationID = reader.ReadInt32();
            CurrentFrameID = reader.ReadInt32();
            Delay = reader.ReadSingle();
            HorizontalFlipped = reader.ReadBoolean();
            VerticalFlipped = reader.ReadBoolean();
            Visible = reader.ReadBoolean();
            CurrentAnimationTextureID = reader.ReadInt32();
            Rotation = reader.ReadSingle();
            AnimColor = new Color(reader.ReadUInt32());
        }
    }
}
