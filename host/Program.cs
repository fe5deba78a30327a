using System;
using System.IO;

namespace Host
{
    /// <summary>
    /// The start: builds the game scene (or, with "joystick", the joystick example scene) and plays it
    /// from commands read from standard input, or from the file named as an argument.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            string scene = Array.Exists(args, a => a == "joystick") ? "joystick" : "game";
            string file = Array.Find(args, a => a != "joystick");
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            Commands.Start(scene);
            var commands = new Commands(Console.Out);
            using (var input = file == null ? Console.In : new StreamReader(file))
                commands.RunAll(input);
            return 0;
        }
    }
}
