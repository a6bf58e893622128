/*
 * Runs the Parasite's death and possession cycle through game objects: which hits kill it, how the
 * killer becomes controlled, and how a kill by that creature rebirths the Parasite. It also checks
 * how game over, shelters, menus and restarts clear the static links and timers. Dispose resets
 * the mod after each test so no link or timer reaches the next one.
 */
using System;
using System.Linq;
using Xunit;

namespace TheParasite.Tests;

public class StoryTests : IDisposable
{
	public void Dispose() => Mod.Reset();

	[Fact]
	public void KilledByACreatureTheParasitePossessesIt()
	{
		var (game, player, lizard) = Mod.Possessed();
		Room room = game.cameras[0].room;
		Assert.True(player.dead);
		Assert.Same(lizard.abstractCreature, player.killTag);
		Assert.True(lizard.abstractCreature.controlled);
		Assert.All(lizard.grasps, Assert.Null);
		Assert.Same(lizard.abstractCreature, game.cameras[0].followAbstractCreature);
		// Possession plays one sound and adds exactly one spark and one shockwave to the room.
		Assert.Contains(SoundID.Moon_Wake_Up_Swarmer_Ping, room.soundsPlayed);
		Assert.Single(room.updateList.OfType<Spark>());
		Assert.Single(room.updateList.OfType<ShockWave>());
		Assert.Equal(new[] { lizard.abstractCreature }, Plugin.timers.Keys);
	}

	[Fact]
	public void DangerousGraspAndBitesKillOnlyTheParasiteAtOnce()
	{
		// The same grab runs for the Parasite and for White. Only the Parasite dies on the spot
		// with the lizard as kill tag, and its bite multiplier is 100 against White's 0.5.
		foreach (string character in new[] { "Parasite", "White" })
		{
			RainWorldGame game = Mod.Story(character);
			Player player = Mod.Player(game);
			var lizard = Mod.Spawn<Lizard>(game, "GreenLizard", 14);
			lizard.Grab(player, 0, 0, Creature.Grasp.Shareability.CanNotShare, 0.5f, true, true);
			player.Update(false);
			Assert.Equal(character == "Parasite", player.dead);
			Assert.Equal(character == "Parasite" ? lizard.abstractCreature : null, player.killTag);
			Assert.Equal(character == "Parasite" ? 100f : 0.5f, player.DeathByBiteMultiplier());
		}
	}

	[Fact]
	public void CreatureHitOfATenthKillsTheParasiteAndNamesTheAttacker()
	{
		RainWorldGame game = Mod.Story();
		Player player = Mod.Player(game);
		var lizard = Mod.Spawn<Lizard>(game, "GreenLizard", 14);
		player.Violence(lizard.mainBodyChunk, null, player.mainBodyChunk, null, Creature.DamageType.Bite, 0.1f, 0f);
		Assert.True(player.dead);
		Assert.Same(lizard.abstractCreature, player.killTag);
		Assert.True(lizard.abstractCreature.controlled);
	}

	[Fact]
	public void SmallHitsLeechHitsAndOtherSlugcatsPassWithNoKillTag()
	{
		RainWorldGame game = Mod.Story();
		Player player = Mod.Player(game);
		var lizard = Mod.Spawn<Lizard>(game, "GreenLizard", 14);
		var leech = Mod.Spawn<Leech>(game, "Leech", 12);
		// Neither a lizard hit of 0.09 nor a leech bite of 0.5 kills the Parasite or leaves a kill
		// tag.
		player.Violence(lizard.mainBodyChunk, null, player.mainBodyChunk, null, Creature.DamageType.Bite, 0.09f, 0f);
		player.Violence(leech.mainBodyChunk, null, player.mainBodyChunk, null, Creature.DamageType.Bite, 0.5f, 0f);
		Assert.False(player.dead);
		Assert.Null(player.killTag);

		// White takes a 0.5 hit and survives too, but keeps the usual kill tag.
		Player white = Mod.Player(Mod.Story("White"));
		white.Violence(lizard.mainBodyChunk, null, white.mainBodyChunk, null, Creature.DamageType.Bite, 0.5f, 0f);
		Assert.False(white.dead);
		Assert.Same(lizard.abstractCreature, white.killTag);
	}

	[Fact]
	public void PossessedCreatureKillingByGrabRebirthsTheParasite()
	{
		var (game, player, lizard) = Mod.Possessed();
		// Food stored before the death carries over to the reborn Parasite.
		player.AddFood(4);
		var fly = Mod.Spawn<Fly>(game, "Fly", 20);
		// The possessed lizard grabbing the fly kills it, which at once puts a new Player at the
		// lizard's position and ends the lizard.
		lizard.Grab(fly, 0, 0, Creature.Grasp.Shareability.CanNotShare, 0.5f, true, true);
		var reborn = (Player)game.Players[0].realizedCreature;
		Assert.True(fly.dead);
		Assert.NotSame(player, reborn);
		Assert.Equal("Parasite", reborn.SlugCatClass.value);
		Assert.Equal(lizard.mainBodyChunk.pos, reborn.mainBodyChunk.pos);
		Assert.Equal(4, reborn.playerState.foodInStomach);
		Assert.True(lizard.dead);
		Assert.False(lizard.abstractCreature.controlled);
		Assert.Same(reborn.abstractCreature, game.cameras[0].followAbstractCreature);
		Assert.Empty(Plugin.timers);
		// The HUD moves to the reborn player only after one game update.
		game.Update();
		Assert.Same(reborn, game.cameras[0].hud.owner);
	}

	[Fact]
	public void PossessedCreatureKillingByHitRebirthsTheParasite()
	{
		var (game, player, lizard) = Mod.Possessed();
		var spider = Mod.Spawn<Spider>(game, "Spider", 20);
		// The source is the lizard's chunk and the target the spider, so this is the possessed
		// lizard hitting the spider.
		spider.Violence(lizard.mainBodyChunk, null, spider.mainBodyChunk, null, Creature.DamageType.Bite, 1f, 0f);
		Assert.NotSame(player, game.Players[0].realizedCreature);
		Assert.True(lizard.dead);
	}

	[Fact]
	public void GameOverWaitsForThePossessedCreaturesDeathThenClearsEverything()
	{
		var (game, player, lizard) = Mod.Possessed();
		Possession.storyPlayer = player;
		// While the creature is possessed, game over is held back and the controlling link stays.
		game.GameOver(null);
		Assert.False(game.gameOver);
		Assert.NotEmpty(Plugin.controllingPlayer);

		// Ending the timer kills the lizard, lets game over through and clears the links, timers
		// and storyPlayer.
		Plugin.TimerEndGameOver(lizard);
		Assert.True(lizard.dead);
		Assert.True(game.gameOver);
		Assert.Empty(Plugin.controllingPlayer);
		Assert.Empty(Plugin.timers);
		Assert.Null(Possession.storyPlayer);
	}

	[Fact]
	public void ShelterSelectMenuAndPauseMenuResetsClearLinksAndTimers()
	{
		// Closing a shelter door, START on the select menu and EXIT on the pause menu must each
		// clear the links and timers.
		Action[] resets = { () => new ShelterDoor().Close(), () => new Menu.SlugcatSelectMenu().Singal(null, "START"), () => new Menu.PauseMenu().Singal(null, "EXIT") };
		foreach (Action reset in resets)
		{
			Mod.Possessed();
			Assert.NotEmpty(Plugin.timers);
			reset();
			Assert.Empty(Plugin.controllingPlayer);
			Assert.Empty(Plugin.timers);
		}
	}

	[Fact]
	public void RestartAfterARebirthLeavesTheNewSessionsHudAlone()
	{
		var (game, player, lizard) = Mod.Possessed();
		lizard.Grab(Mod.Spawn<Fly>(game, "Fly", 20), 0, 0, Creature.Grasp.Shareability.CanNotShare, 0.5f, true, true);
		// RESTART after a rebirth, then a new session started straight through Host, whose HUD
		// must stay with its own player.
		new Menu.PauseMenu().Singal(null, "RESTART");
		RainWorldGame next = Host.StartStory(Mod.rainWorld, "Parasite");
		next.Update();
		Assert.Same(Mod.Player(next), next.cameras[0].hud.owner);
	}
}
