/*
 * Saves and loads the machine-wide options after the PlayerSave base data. Volumes, language and
 * blacksmith filter go straight to and from their engine singletons, while vibration, display
 * filter and the two music options live in statics that Reset puts back to defaults. Remapped
 * buttons of the player action set come last, as a count followed by each action's name and
 * inputs. Read applies everything as it reads, then pushes the display filter to the game context
 * when one exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.System.Localisation;
using Paris.Game.HUD;
using Paris.System.Input;

namespace Paris.Game
{
    /// <summary>
    /// The options every player of this machine shares: volumes, language, vibration, display filter,
    /// title music and its 8-bit version, blacksmith filter and the remapped buttons. The options menu edits the statics;
    /// a save request writes them, a load applies them.
    /// </summary>
    public class SettingsSaveGame : PlayerSave
    {
        /// <summary>
        /// Name of the input action set whose custom bindings are saved.
        /// </summary>
        private const string PLAYER_ACTION_SET = "Player";

        public static bool StaticVibration = true;
        public static int StaticDisplayFilterType;
        public static bool StaticIsUsingAlternateTitleScreenMusic;
        public static bool StaticIsUsing8BitMusic;

        /// <summary>Set from the command line: the window opens windowed whatever the settings say.</summary>
        public static bool ForceStartWindowed;

        public override void Reset()
        {
            // Volumes, language, blacksmith filter and bindings are left as they are.
            base.Reset();
            StaticVibration = true;
            StaticDisplayFilterType = 0;
            StaticIsUsingAlternateTitleScreenMusic = false;
            StaticIsUsing8BitMusic = false;
        }

        public override bool Read(BinaryReader reader)
        {
            if (!base.Read(reader)) return false;
            // Read order must match Write exactly; each value goes straight into its live system.
            AudioManager.Singleton.MusicVolume = reader.ReadSingle();
            AudioManager.Singleton.SoundVolume = reader.ReadSingle();
            LocManager.Singleton.CurrentLanguage = reader.ReadInt32();
            StaticVibration = reader.ReadBoolean();
            StaticDisplayFilterType = reader.ReadInt32();
            StaticIsUsingAlternateTitleScreenMusic = reader.ReadBoolean();
            StaticIsUsing8BitMusic = reader.ReadBoolean();
            GameInfo.Singleton.BlacksmithSettings = (WeaponBlacksmithSetting)reader.ReadInt32();
            // Bindings come last, so their variable length never shifts the fixed-size fields
            // before them.
            ReadBindings(reader);
            // Without a context manager the filter is only stored in the static.
            if (GameContextManager.Singleton != null)
            {
                GameContextManager.Singleton.ApplyDisplayFilter(StaticDisplayFilterType);
            }
            return true;
        }

        public override void Write(BinaryWriter writer)
        {
            base.Write(writer);
            writer.Write(AudioManager.Singleton.MusicVolume);
            writer.Write(AudioManager.Singleton.SoundVolume);
            writer.Write(LocManager.Singleton.CurrentLanguage);
            writer.Write(StaticVibration);
            writer.Write(StaticDisplayFilterType);
            writer.Write(StaticIsUsingAlternateTitleScreenMusic);
            writer.Write(StaticIsUsing8BitMusic);
            writer.Write((int)GameInfo.Singleton.BlacksmithSettings);
            WriteBindings(writer);
        }

        /// <summary>Each remapped action of the player's set: its name, then its bindings.</summary>
        private static void WriteBindings(BinaryWriter writer)
        {
            InputActionSet set = InputActionManager.Singleton.GetActionSet(PLAYER_ACTION_SET);
            List<InputAction> custom = new List<InputAction>();
            // With no player set, a count of 0 is written and nothing else.
            if (set != null)
            {
                // Only actions whose CustomInputs is not null are saved; the others keep their
                // defaults.
                custom = set.Actions.FindAll(a => a.CustomInputs != null);
            }
            writer.Write(custom.Count);
            foreach (InputAction action in custom)
            {
                writer.Write(action.Name);
                // Example: an action with two inputs writes its name, 2, then source and id twice.
                writer.Write(action.CustomInputs.Count);
                foreach (InputData input in action.CustomInputs)
                {
                    writer.Write((int)input.Source);
                    writer.Write(input.InputID);
                }
            }
        }

        private static void ReadBindings(BinaryReader reader)
        {
            InputActionSet set = InputActionManager.Singleton.GetActionSet(PLAYER_ACTION_SET);
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string name = reader.ReadString();
                int inputCount = reader.ReadInt32();
                List<InputData> inputs = new List<InputData>();
                for (int j = 0; j < inputCount; j++)
                {
                    // The object initializer reads Source before InputID, the order WriteBindings
                    // writes them.
                    inputs.Add(new InputData { Source = (InputSource)reader.ReadInt32(), InputID = reader.ReadInt32() });
                }
                // Inputs are read even when the action or set is missing, so the stream stays
                // aligned; those bindings are dropped.
                InputAction action = set != null ? set.GetAction(name) : null;
                if (action != null)
                {
                    action.CustomInputs = inputs;
                }
            }
        }
    }
}
