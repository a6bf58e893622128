using System;
using System.IO;
using System.Runtime.CompilerServices;
using TheParasite;
using Xunit;

// The mod keeps static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TheParasite.Tests;

// Loads the plug-in once, as the start does, and starts each test's session after the mod's own
// reset (Start on the select menu).
static class Mod
{
	public static readonly RainWorld rainWorld = new();

	// Runs as the test assembly loads, so every test finds the mod loaded, whichever runs first.
	[ModuleInitializer]
	internal static void Load()
	{
		Host.ModFolder = Path.Combine(AppContext.BaseDirectory, "mod");
		Host.LoadPlugin(typeof(Plugin).Assembly);
		rainWorld.OnModsInit();
	}

	public static void Reset() => new Menu.SlugcatSelectMenu().Singal(null, "START");

	public static RainWorldGame Story(string character = "Parasite")
	{
		Reset();
		return Host.StartStory(rainWorld, character);
	}

	public static RainWorldGame Arena(int players)
	{
		Reset();
		return Host.StartArena(rainWorld, "Parasite", players);
	}

	// A story game in which a creature has killed the Parasite, a lizard by its bite, another by
	// a hit, and is now possessed by it.
	public static (RainWorldGame, Player, T) Possessed<T>(string template) where T : Creature
	{
		RainWorldGame game = Story();
		Player player = Player(game);
		var killer = Spawn<T>(game, template, 14);
		if (killer is Lizard lizard) lizard.Bite(player.mainBodyChunk);
		else player.Violence(killer.mainBodyChunk, null, player.mainBodyChunk, null, Creature.DamageType.Bite, 0.5f, 0f);
		return (game, player, killer);
	}

	public static (RainWorldGame, Player, Lizard) Possessed() => Possessed<Lizard>("GreenLizard");

	public static T Spawn<T>(RainWorldGame game, string template, int x) where T : Creature => (T)Host.Spawn(game.cameras[0].room, template, x, 5).realizedCreature;

	public static Player Player(RainWorldGame game, int number = 0) => (Player)game.Players[number].realizedCreature;
}
