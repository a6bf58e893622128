// Stand-in for DevConsole: commands registered by name, lines printed to standard output with
// their colour, and RunCommand for a line typed into the console.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DevConsole
{
	public static class GameConsole
	{
		public static readonly Dictionary<string, Action<string[]>> commands = new();

		public static void WriteLine(string text, Color color) => Console.WriteLine($"[console {color}] {text}");

		public static void RunCommand(string line)
		{
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return;
			if (commands.TryGetValue(words[0], out var run)) run(words.Skip(1).ToArray());
			else WriteLine("Unknown command: " + words[0], Color.red);
		}
	}
}

namespace DevConsole.Commands
{
	public class CommandBuilder
	{
		readonly string name;
		Action<string[]> run;
		public CommandBuilder(string name) => this.name = name;
		public CommandBuilder Run(Action<string[]> run) { this.run = run; return this; }
		public CommandBuilder AutoComplete(string[][] options) => this;
		public void Register() => GameConsole.commands[name] = run;
	}
}
