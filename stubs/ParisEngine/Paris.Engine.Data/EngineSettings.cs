// Stand-in for the game's engine, which is not part of this code.
// The engine's settings, read from content at start.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Data
{
    public class EngineSettings : GlobalSettings
    {
        public static EngineSettings Singleton { get; set; }

        public string ActionSets;
        public bool AllowHotswappingInputsOnPC;
        public float AttackFreezeDuration;
        public Vector2 ButtonDisplayButtonOffset;
        public bool ButtonDisplayButtonVerticalCenter;
        public bool ButtonDisplayIgnoreButtonSize;
        public Vector2 ButtonDisplayTextOffset;
        public Vector2 CameraDeadzoneHorizontal;
        public Vector2 CameraDeadzoneVertical;
        public int CircleDegreeIncrement;
        public float DamageTakerInvulnerabilityBlinkFrequency;
        public float DamageTakerInvulnerabilityDuration;
        public float DefaultMusicVolume;
        public float DefaultSoundVolume;
        public long DiscordClientID;
        public string GameCursor;
        public string GameFontList;
        public Vector2 GameResolution;
        public bool HasOnlineMultiplayer;
        public bool Is3DGame;
        public int MaxPlayers;
        public bool MenuAllowMouse;
        public int SceneSectorReach;
        public Vector2 SceneSectorSize;
        public string SoundsSettings;
        public int UGCLimitToKeepIfNotOwner;
        public List<string> UGCTagsToKeep = new List<string>();
    }
}
