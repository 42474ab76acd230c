 /*
  * Turns command-line arguments into engine and game settings. ParseParams tries each argument
  * first as a flag name, then as a key=value option, and last against a few special forms: a
  * scale, a debug switch, and a lobby id that takes the next argument. The combined flags then
  * select a windowed start, single-threaded loading or saving, and muted audio, and they are
  * returned to the caller.
  */
 using System;
using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.System;
using Paris.Engine.System.Networking;
using Paris.Game;
using static Paris.Game.SettingsSaveGame;
using Paris.Engine.Context;
using Paris.Engine.Audio;
using Paris.Game.System;
using Paris.Engine.Save;

namespace Paris
{
    public static class ParamManager
    {
        public static ParamFlag GetParamFlag(string arg)
        {
            // Dashes are stripped wherever they appear and case is ignored, so "--windowed"
            // selects Windowed; an unknown word gives None.
            var a = arg.Replace("-", "").ToLower();
            foreach (ParamFlag flag in Enum.GetValues(typeof(ParamFlag)))
            {
                if (flag.ToString().ToLower() == a)
                {
                    return flag;
                }
            }
            return ParamFlag.None;
        }
        
        public static bool ParseOptions(string arg)
        {
            // Every dash is removed before splitting, so "-Discord=Off" becomes Discord and Off.
            // Exactly one '=' is required, and Enum.TryParse matches the names case-sensitively.
            var kvp = arg.Replace("-", "").Split(new[] { '=' });
            if (kvp.Length == 2)
            {
                var key = ParamOptions.None;
                if (Enum.TryParse(kvp[0], out key))
                {
                    switch (key)
                    {
                        case ParamOptions.Discord:
                            OnOffParamValues value;
                            if (Enum.TryParse(kvp[1], out value))
                            {
                                switch (value)
                                {
                                    case OnOffParamValues.Default:
                                        break;
                                    case OnOffParamValues.On:
                                        DiscordManager.DisableDiscord = false;
                                        break;
                                    case OnOffParamValues.Off:
                                        DiscordManager.DisableDiscord = true;
                                        break;
                                }
                            }
                            break;
                    }
                    // A recognised key returns true even if its value fails to parse, so that
                    // argument is not tried against the special forms.
                    return true;
                }
            }
            return false;
        }

        public static ParamFlag ParseParams(string[] args)
        {
            ParamFlag result = ParamFlag.None;
            for (int i = 0; i < args.Length; i++)
            {
                var arg = GetParamFlag(args[i]);
                if (arg != ParamFlag.None)
                {
                    result |= arg;
                }
                else if (!ParseOptions(args[i]))
                {
                    // The prefix match ignores case. A non-numeric value makes Convert.ToInt32
                    // throw, and a value of zero or below is ignored.
                    if (args[i].ToLower().StartsWith("-scale="))
                    {
                        var nextStr = args[i].Substring("-scale=".Length);
                        var converted = Convert.ToInt32(nextStr);
                        if (converted > 0)
                        {
                            Renderer.ForcedScale = converted;
                        }
                    }
                    else if (args[i] == "+paris_debug")
                    {
                        // The developer's switch: the debug menus and cheat buttons (see ParisGameHost).
                        ParisGameHost.DebugEnabled = true;
                    }
                    else if (args[i].StartsWith("+connect_lobby") && (args.Length > i + 1))
                    {
                        // The lobby id is the following argument, so i is advanced past it; if
                        // that argument is not an unsigned 64-bit number, Convert throws.
                        NetworkManager.ConnectLobby = Convert.ToUInt64(args[i + 1]);
                        i++;
                    }
                }
            }
            // Flags are applied only after every argument has been read, so their order on the
            // command line does not matter.
            if ((result & ParamFlag.Windowed) != 0)
            {
                ForceStartWindowed = true;
            }
            if ((result & ParamFlag.SingleThread) != 0)
            {
                ContextManager.ThreadedLoad = false;
            }
            if ((result & ParamFlag.SingleThreadSaving) != 0)
            {
                ContextManager.ThreadedSaveSystem = false;
            }
            if ((result & ParamFlag.NoSound) != 0)
            {
                AudioManager.NoSound = true;
            }
            return result;
        }
    }
}
