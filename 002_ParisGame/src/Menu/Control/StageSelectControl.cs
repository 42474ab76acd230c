/*
 * Marks a stage on the stage-select menu as an animated object. It loads the stage-select
 * animation set and starts its "Dotflagappear" animation on `Init`. `IsInvertedTower` and `Stage`
 * are editable per instance, while `IsCleared` is a plain property with no editor attributes.
 */
using System.ComponentModel;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Paris;
using Paris.Engine;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Font;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Context;
using Paris.Engine.Audio;

using Paris.Engine.System.Localisation;

using Paris.Game.System;
using Paris.Game.Menu;

namespace Paris.Game.Menu.Control
{
    public class StageSelectControl : AnimatedObjectControl
    {
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.INSTANCE), Category("Instance"), DescriptionAttribute("")]
        public bool IsInvertedTower { get; set; }

        public bool IsCleared { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.INSTANCE), Category("Instance"), DescriptionAttribute("ID of the level to load.")]
        public StageID Stage { get; set; } = new StageID();

        public override void Init()
        {
            base.Init();
            // The path is assigned before `PlayAnimation`, so the named animation is taken from
            // this set.
            AnimationPath = "2d\\Animations\\Menu\\StageSelect\\StageSelect";
            PlayAnimation("Dotflagappear");
        }

        public override void Render()
        {
            base.Render();
        }
    }
}
