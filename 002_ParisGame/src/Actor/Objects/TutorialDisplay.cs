/*
 * Draws an in-level tutorial panel: a centred header and an action modifier string, then the
 * button icons for one input action, or for two actions joined by a separator string when
 * ComboInput is set. The buttons are resolved on every Render for the current controller type, so
 * the icons follow whichever controller is in use. In editor mode both input actions are bound to
 * the action set named by InputSet, both on Init and whenever InputSet changes.
 */
using Microsoft.Xna.Framework.Input;
using Paris.Engine;
using Paris.Engine.System;
using Paris.Engine.System.Localisation;
using Paris.Game.Controller;
using Paris.Game.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Paris.Engine.Audio;
using Paris.Engine.Controller;
using Paris.Engine.GameObject;
using Paris.System;
using Paris.System.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.Context;
using Paris.Engine.Graphics;

namespace Paris.Game.Actor.Objects;

public class TutorialDisplay : AnimatedGameObject
{
    private static readonly Color TEXT_COLOR = new Color(255, 119, 79);

    [Category("Instance")]
    [Description("Tutorial header.")]
    [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
    public LocID Header { get; set; } = new LocID();


    [Category("Instance")]
    [Description("Tutorial action modifier.")]
    [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
    public LocID Modifier { get; set; } = new LocID();


    [Category("Instance")]
    [Description("Tutorial input.")]
    [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
    public InputActionID Input { get; set; } = new InputActionID();


    [Category("Instance")]
    [Description("Secondary tutorial input.")]
    [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
    public InputActionID ComboInput { get; set; } = new InputActionID();


    /// <summary>
    /// Scratch lists handed to GetDefaultButtonsForAction and then to the button renderer. They are
    /// kept as fields so each Render reuses them.
    /// </summary>
    private List<int> _inputButtonList = new List<int>();

    private List<int> _comboInputButtonList = new List<int>();

    [Category("Instance")]
    [Description("Combo button seperator.")]
    [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
    public string ComboInputSeparator { get; set; } = "+";


    private string _inputSet = "Player";

    [Category("Instance")]
    [Description("Button input set to use.")]
    [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
    public string InputSet {
        get {
            return _inputSet;
        }
        // The new set is bound to both actions straight away only in editor mode; outside it, the
        // setter just stores the name.
        set {
            _inputSet = value;
            if (ContextManager.Singleton.EditorMode) {
                Input.Set = InputActionManager.Singleton.GetActionSet(InputSet);
                ComboInput.Set = InputActionManager.Singleton.GetActionSet(InputSet);
            }
        }
    }


    public override void Init()
    {
        base.Init();
        if (GameContextManager.Singleton.EditorMode) {
            Input.Set = InputActionManager.Singleton.GetActionSet(InputSet);
            ComboInput.Set = InputActionManager.Singleton.GetActionSet(InputSet);
        }
    }


    /// <summary>
    /// Every position is an offset from Position2D, with x 72 as the horizontal centre. The header
    /// sits at y 17, the modifier at y 48, and the buttons at y 64, or y 59 when there is no
    /// modifier.
    /// </summary>
    public override void Render()
    {
        int priority = 0;
        base.Render();
        Renderer singleton = Renderer.Singleton;
        float renderPriority = GetRenderPriority();
        if (!Header.IsEmpty) {
            singleton.DrawTextAligned(priority, base.Position2D + new Vector2(72f, 17f), Header.GetString(), TEXT_COLOR, Color.Transparent, Renderer.Alignment.Center, 1f, renderPriority);
        }
        if (!Modifier.IsEmpty) {
            singleton.DrawTextAligned(priority, base.Position2D + new Vector2(72f, 48f), Modifier.GetString(), TEXT_COLOR, Color.Transparent, Renderer.Alignment.Center, 1f, renderPriority);
        }
        // Without a valid main input nothing more is drawn, and the flashing flag is left
        // untouched.
        if (!Input.IsValid) {
            return;
        }
        // Button flashing is forced on for this panel, and the earlier setting is put back at the
        // end.
        bool disableButtonFlashing = singleton.ButtonRender.DisableButtonFlashing;
        singleton.ButtonRender.DisableButtonFlashing = false;
        GamePadButtonType buttonType;
        // Uses the current controller's type, or the default ParisInputType when there is no
        // controller.
        if (BaseController.GetDefaultButtonsForAction(singleton.ButtonRender.CurrentController?.GetControllerType() ?? default(ParisInputType), Input, out buttonType, _inputButtonList)) {
            Vector2 value = base.Position2D + new Vector2(72f, 64f);
            if (Modifier.IsEmpty) {
                value.Y -= 5f;
            }
            if (ComboInput.IsValid) {
                GamePadButtonType buttonType2;
                if (BaseController.GetDefaultButtonsForAction(singleton.ButtonRender.CurrentController?.GetControllerType() ?? default(ParisInputType), ComboInput, out buttonType2, _comboInputButtonList)) {
                    Vector2 vector = singleton.ButtonRender.MeasureButtonCombo(buttonType, _inputButtonList, priority);
                    Vector2 vector2 = singleton.ButtonRender.MeasureButtonCombo(buttonType2, _comboInputButtonList, priority);
                    float num = 2f;
                    Vector2 vector3 = singleton.MeasureString(priority, ComboInputSeparator);
                    // Centres the row. The total width is both combo widths plus the separator
                    // width plus a 2-unit gap on each side of the separator, and drawing starts at
                    // minus half of that. With combos 20 and 30 wide and a separator 8 wide, the
                    // total is 62, so the first combo starts at -31, the separator at -9 and the
                    // second combo at 1.
                    Vector2 position = new Vector2((vector.X + vector2.X + num * 2f + vector3.X) * -0.5f, 0f);
                    singleton.ButtonRender.RenderButtonCombo(buttonType, _inputButtonList, priority, value + position);
                    position.X += num + vector.X;
                    // Centres the separator vertically against the shorter combo, rounding up. A
                    // separator 12 tall beside combos 8 and 10 tall gets an offset of 2.
                    Vector2 position2 = new Vector2(0f, (float)Math.Ceiling((vector3.Y - Math.Min(vector.Y, vector2.Y)) * 0.5f));
                    singleton.DrawText(priority, value + position + position2, ComboInputSeparator, Color.White, Color.Transparent);
                    position.X += num + vector3.X;
                    singleton.ButtonRender.RenderButtonCombo(buttonType2, _comboInputButtonList, priority, value + position);
                }
            }
            else {
                singleton.ButtonRender.RenderButtonCombo(buttonType, _inputButtonList, priority, value);
            }
        }
        singleton.ButtonRender.DisableButtonFlashing = disableButtonFlashing;
    }
}
