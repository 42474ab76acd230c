// Stand-in for the game's engine, which is not part of this code.
// One player of this machine: the device they play with, their controller and their save.
using Paris.Engine.Controller;
using Paris.System.Input;

namespace Paris.Engine.System
{
    public class PlayerInfo
    {
        public PlayerInfo(byte playerID, ParisInputType input, MainController controller)
        {
            PlayerID = playerID;
            PlayerNetID = playerID;
            Input = input;
            Controller = controller;
        }

        /// <summary>Index of the player on this machine.</summary>
        public byte PlayerID { get; private set; }

        /// <summary>Index of the player in the session; there is no network, so it is the PlayerID.</summary>
        public byte PlayerNetID { get; set; }

        /// <summary>The device that joined the player.</summary>
        public ParisInputType Input { get; set; }

        public MainController Controller { get; set; }

        /// <summary>The save the player plays on; taking it marks it used.</summary>
        public PlayerSave Save
        {
            get { return _save; }
            set
            {
                _save = value;
                if (_save != null)
                    _save.Used = true;
            }
        }

        private PlayerSave _save;
    }
}
