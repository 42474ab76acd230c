/*
 * Shared SoundID values for menu, map, workshop and tournament screens, each built once when the
 * class is first used and passed to AudioManager.PlaySound by menu code such as the options
 * callbacks. Some fields share one sound name: EXIT_SOUND and CANCEL_SOUND both name "MenuCancel",
 * and EQUIP_SOUND and STORE_ITEM_SOUND both name "EquipAndSwitchWeapon", so changing one string
 * does not change its twin.
 */
using Paris.Engine.Audio;

namespace Paris.Game.Menu
{
    public static class MenuSounds
    {
        public static readonly SoundID ENTER_SOUND = new SoundID("MenuConfirm");
        public static readonly SoundID EXIT_SOUND = new SoundID("MenuCancel");
        public static readonly SoundID SELECT_SOUND = new SoundID("MenuMove");
        public static readonly SoundID CONFIRM_SOUND = new SoundID("MenuConfirmSmall");

        public static readonly SoundID GAME_START_SOUND = new SoundID("MenuGameStart");
        public static readonly SoundID CANCEL_SOUND = new SoundID("MenuCancel");
        public static readonly SoundID DENIED_SOUND = new SoundID("MenuDenied");

        public static readonly SoundID CHANGE_SCREEN_SOUND = new SoundID("MenuShift");

        public static readonly SoundID EQUIP_SOUND = new SoundID("EquipAndSwitchWeapon");
        public static readonly SoundID STORE_ITEM_SOUND = new SoundID("EquipAndSwitchWeapon");

        public static readonly SoundID DELETE_SAVE_WARNING_SOUND = new SoundID("DeleteFileWarning");
        public static readonly SoundID QUIT_WARNING_SOUND = new SoundID("MenuQuitWarning");

        public static readonly SoundID PAUSE_SOUND = new SoundID("MenuPause");

        public static readonly SoundID FLY_SOUND = new SoundID("MapFlyingShip");

        public static readonly SoundID WORKSHOP_CONFIRM_UPGRADE_SOUND = new SoundID("WorkshopConfirmUpgrade");
        public static readonly SoundID WORKSHOP_PALADIN_STEP_SOUND = new SoundID("WorkshopPaladinWalk");
        public static readonly SoundID WORKSHOP_FLASH_SOUND = new SoundID("WorkshopScreenFlash");

        public static readonly SoundID INVERTED_TOWER_MAP_MOVE_END_SOUND = new SoundID("InvertedTowerMapTrailStop");
        public static readonly SoundID INVERTED_TOWER_MAP_MOVE_SOUND_LOOP = new SoundID("InvertedTowerMapTrailMove");

        public static readonly SoundID TOURNAMENT_FINISHED_SOUND = new SoundID("TournamentModeTrophyScreen");
    }

}
