// Starts the game at the Menu scene, shows its first frame and reads the player's commands, one a line.
using System;

namespace Host
{
    public static class Program
    {
        public static void Main()
        {
            Scenes.Start();
            UnityEngine.Engine.Step();
            string line;
            while ((line = Console.ReadLine()) != null && Commands.Run(line)) { }
        }
    }
}
