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
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                var commands = new Commands(output);
                foreach (var line in lines) commands.Execute(line);
            }
            finally { Console.SetOut(console); }
            return output.ToString();
        }

        /// <summary>Welcome → home → play, with the intro dialogue read and closed.</summary>
        public static string IntoGame(params string[] lines)
        {
            Start("game", "key A", "click 开始游戏", "wait 3", "click DigPanel", "wait 2", "click DigPanel");
            return Run(lines);
        }
    }
}
