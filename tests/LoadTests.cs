/*
 * Checks what loading the plug-in leaves in place: the hooks, the debug console command, the
 * sprite atlas, and per-game and per-player values for a Parasite story. A second test captures
 * the console command's output.
 */
using System;
using System.IO;
using System.Linq;
using DevConsole;
using Xunit;

namespace TheParasite.Tests;

public class LoadTests
{
	[Fact]
	public void PluginRegistersEveryHookTheCommandAndLoadsTheAtlasOnce()
	{
		RainWorld rainWorld = Mod.rainWorld;
		// Collects the events of every type whose namespace starts with "On" in the assembly that
		// defines On.Player.
		var events = typeof(On.Player).Assembly.GetTypes().Where(t => t.Namespace?.StartsWith("On") == true).SelectMany(t => t.GetEvents()).ToList();
		Assert.Equal(26, events.Count);
		// A non-public static field with the event's name holds its handlers, so a non-null value
		// means something subscribed to that event.
		Assert.All(events, e => Assert.NotNull(e.DeclaringType.GetField(e.Name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)));
		Assert.Contains("parasite_debug", GameConsole.commands.Keys);

		// OnModsInit already ran in Mod.Load, so after this second call the list must still hold
		// one atlas entry.
		rainWorld.OnModsInit();
		Assert.Equal(new[] { "atlases/parasitesprites" }, Futile.atlasManager.loadedAtlases);
		Assert.Equal("ParasiteHeadA0", new FSprite("ParasiteHeadA0").element.name);

		RainWorldGame game = Mod.Story();
		Player parasite = Mod.Player(game);
		Assert.True(Plugin.PossessesOnDeath.TryGet(parasite, out bool possesses) && possesses);
		Assert.True(Plugin.MeanLizards.TryGet(game, out float meanness) && meanness == 0.8f);
		// A White story gets no PossessesOnDeath entry at all, so TryGet fails.
		Assert.False(Plugin.PossessesOnDeath.TryGet(Mod.Player(Mod.Story("White")), out _));
	}

	[Fact]
	public void DebugCommandAnswersOneAndTwoInGreenAndNoArgumentInRed()
	{
		var output = new StringWriter();
		TextWriter stdout = Console.Out;
		// The real writer is restored in finally, so a throwing command cannot leave later tests
		// writing into this buffer.
		Console.SetOut(output);
		try
		{
			GameConsole.RunCommand("parasite_debug 1");
			GameConsole.RunCommand("parasite_debug 2");
			GameConsole.RunCommand("parasite_debug");
		}
		finally { Console.SetOut(stdout); }
		string green = "[console RGBA(0.000, 1.000, 0.000, 1.000)] DebugCommand[1] : hello world";
		Assert.Equal(new[] { green, green, "[console RGBA(1.000, 0.000, 0.000, 1.000)] Error: invalid parameter" }, output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
	}
}
