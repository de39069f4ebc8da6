// Stand-in for the game's hot logic DLL (the class Game.Logic that the shell loads and calls).
using UnityEngine;

namespace Game
{
    public class Logic
    {
        public static int ticks;
        public static int touches;

        public static void Start()
        {
            Debug.Log("Game.Logic.Start");
            Shell.Framework.OnLogicStart();
        }

        public static void Tick()
        {
            ticks++;
            if (ticks % 30 == 0)
            {
                Debug.Log("Game.Logic.Tick " + ticks);
            }
        }

        public static void OnTouchBegin()
        {
            touches++;
            Debug.Log("Game.Logic.OnTouchBegin " + touches);
        }

        public static bool Native2Logic(Shell.Json json)
        {
            Debug.Log("Game.Logic.Native2Logic " + json.Dump());
            return false;
        }

        public static void Cmd(string str)
        {
            Debug.Log("Game.Logic.Cmd " + str);
        }
    }
}
