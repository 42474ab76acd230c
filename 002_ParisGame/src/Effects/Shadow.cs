/*
 * Draws a shadow under an owner object, picking one frame of a paused animation by how high the
 * owner is, up to a given peak. The shadow adds itself to the active scene's object layer when
 * built with an owner, and it draws only while that owner is active.
 */
using Paris.Engine;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Scene;
using Microsoft.Xna.Framework;

namespace Paris.Game.Effects
{
    public class Shadow : GameObject2d
    {
        private GameObject2d owner;
        private float groundHeight;
        private float peak;

        private AnimatedObject2d animatedObject=new AnimatedObject2d();

        public Shadow()
        {
        }
        public Shadow(GameObject2d i_owner,string i_sAnimation,float i_fPeak)
        {
            Scene2d.Active.Playfield.GOLayer.AddGameObject(this);
            animatedObject.AnimationSetPath = i_sAnimation;
            animatedObject.Init();
            animatedObject.Paused=true;
            owner=i_owner;
            peak=i_fPeak;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            animatedObject.Tick(deltaTime);
        }

        public override void Render()
        {
            base.Render();

            if(owner!=null && animatedObject!=null && owner.Active)
            {
                int iFrames=animatedObject.CurrentAnimationFrameCount;
                float fInverseHeight=owner.Position.Z-groundHeight;
                float fNormalizedHeight=peak/iFrames;
                // Height is split into equal bands of peak divided by frame count. For example, a
                // peak of 60 over 6 frames gives bands of 10, so Z 25 shows frame 2, a negative Z
                // shows frame 0, and Z 50 or more shows frame 5.
                int iFrameToShow=(int)MathHelper.Clamp(((int)(fInverseHeight/fNormalizedHeight)),0,iFrames-1);
                animatedObject.CurrentFrameID=iFrameToShow;

                animatedObject.SetPosition(owner.Position2D);
                animatedObject.Render(GetRenderPriority());
            }
        }
    }
}
