using System;
using System.IO;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Builds a scene through the host and plays typed commands; returns what was printed.</summary>
    static class Play
    {
        public static string Start(string scene = "game", params string[] lines)
        {
            Commands.Start(scene);
            return Run(lines);
        }

        public static string Run(params string[] lines)
        {
            return Capture(output =>
            {
                var commands = new Commands(output);
                foreach (var line in lines) commands.Execute(line);
            });
        }

        /// <summary>What the action printed, the game's log lines included.</summary>
        public static string Capture(Action<TextWriter> action)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try { action(output); }
            finally { Console.SetOut(console); }
            return output.ToString();
        }

        /// <summary>Plays tests/plays/task1.txt up to taskN.txt from a new game; returns what the last one printed.</summary>
        public static string Tasks(int last)
        {
            Commands.Start("game");
            string printed = "";
            for (int n = 1; n <= last; n++)
                printed = Run(File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "plays", "task" + n + ".txt")));
            return printed;
        }

        /// <summary>Welcome → home → play, the intro dialogue and the first loop's (task point 1) read and closed.</summary>
        public static string IntoGame(params string[] lines)
        {
            Start("game", "key A", "click 开始游戏", "wait 3", "click DigPanel", "wait 2", "click DigPanel",
                "wait 15", "click DigPanel", "wait 2", "click DigPanel");
            return Run(lines);
        }

        /// <summary>Waits until just after the room's next reset.</summary>
        public static string UntilReset(Room room)
        {
            return Run(FormattableString.Invariant($"wait {room.loopGap - room.timer + 0.1f:0.00}"));
        }
    }
}
