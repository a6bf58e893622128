/*
 * Exercises each creature the Parasite can possess. A kill by a possessed lizard, big spider or
 * centipede makes player 0 reborn. A possessed spider carries a light, kept in the static
 * Possession.lightSource, across rooms and games. A LizardAI error is logged, not thrown. Dispose
 * calls Mod.Reset after each test.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace TheParasite.Tests;

public class CreatureTests : IDisposable
{
	public void Dispose() => Mod.Reset();

	/// <summary>
	/// True once slot 0's realized creature is no longer the given player, that is, once the player
	/// has been reborn.
	/// </summary>
	static bool Reborn(RainWorldGame game, Player player) => game.Players[0].realizedCreature != player;

	[Fact]
	public void PossessedLizardOpensItsJawsUntilReadyThenBitesAndKills()
	{
		var (game, player, lizard) = Mod.Possessed();
		var fly = Mod.Spawn<Fly>(game, "Fly", 20);
		lizard.AttemptBite(fly);
		// The first attempt only opens the jaws, to 0.2, and the fly stays alive; at JawOpen 1 the
		// bite kills.
		Assert.Equal(0.2f, lizard.JawOpen, 4);
		Assert.False(fly.dead);

		lizard.JawOpen = 1f;
		lizard.AttemptBite(fly);
		Assert.True(fly.dead);
		Assert.True(Reborn(game, player));
	}

	[Fact]
	public void PossessedBigSpiderWithPickupGrabsPreyAheadButNotWhatItIgnores()
	{
		var (game, player, spider) = Mod.Possessed<BigSpider>("BigSpider");
		spider.inputWithDiagonals = new Player.InputPackage { pckp = true };
		var leech = Mod.Spawn<Leech>(game, "Leech", 20);
		var behind = Mod.Spawn<Fly>(game, "Fly", 8);
		// A leech at tile 20 and a fly at tile 8 are both left ungrabbed, even with pickup held.
		spider.Collide(leech, 0, 0);
		spider.Collide(behind, 0, 0);
		Assert.Null(spider.grasps[0]);

		var fly = Mod.Spawn<Fly>(game, "Fly", 20);
		spider.Collide(fly, 0, 0);
		Assert.True(fly.dead);
		Assert.True(Reborn(game, player));
	}

	[Fact]
	public void CentipedeShockCreditsTheCentipedeAndAPossessedOnesKillRebirths()
	{
		RainWorldGame game = Mod.Story();
		var centipede = Mod.Spawn<Centipede>(game, "Centipede", 30);
		var fly = Mod.Spawn<Fly>(game, "Fly", 31);
		centipede.Shock(fly);
		Assert.True(fly.dead);
		// Unpossessed, the shock still kills and tags the centipede as the killer; only a
		// possessed centipede's kill causes rebirth.
		Assert.Same(centipede.abstractCreature, fly.killTag);

		var (possessedGame, player, possessed) = Mod.Possessed<Centipede>("Centipede");
		possessed.Shock(Mod.Spawn<Fly>(possessedGame, "Fly", 20));
		Assert.True(Reborn(possessedGame, player));
	}

	[Fact]
	public void PossessedSpiderCarriesALightInDarkRoomsMadeAnewInANewRoomUntilItDies()
	{
		var (game, _, spider) = Mod.Possessed<Spider>("Spider");
		Room room = spider.room;
		spider.Update(false);
		spider.Update(false); // the first update may only drop a light left by an earlier game
		LightSource light = Possession.lightSource;
		Assert.Same(room, light.room);
		spider.Update(false);
		// Before darkness is set the light's alpha is 0; at darkness 0.8 it is 1.
		Assert.Equal(0f, light.setAlpha);
		room.darkness = 0.8f;
		spider.Update(false);
		Assert.Equal(1f, light.setAlpha);

		Room next = new AbstractRoom("SU_A02", game.world).realizedRoom;
		room.RemoveObject(spider);
		next.AddObject(spider);
		spider.Update(false);
		spider.Update(false);
		// Two updates after the move, the old light is slated for deletion and a new one stands in
		// the next room.
		Assert.True(light.slatedForDeletetion);
		Assert.Same(next, Possession.lightSource.room);

		light = Possession.lightSource;
		spider.Die();
		spider.Update(false);
		Assert.True(light.slatedForDeletetion);
		Assert.Null(Possession.lightSource);
	}

	[Fact]
	public void ALaterPossessedSpiderKeepsItsLightAfterAnEarlierOneDied()
	{
		var (_, _, first) = Mod.Possessed<Spider>("Spider");
		first.Update(false);
		first.Die();
		first.Update(false);

		var (_, _, second) = Mod.Possessed<Spider>("Spider");
		second.Update(false);
		second.Update(false);
		// lightSource is static and shared across games, so the first spider's death must not
		// delete the second spider's light.
		Assert.False(Possession.lightSource.slatedForDeletetion);
		Assert.Same(second.room, Possession.lightSource.room);
	}

	[Fact]
	public void LizardsInAParasiteStoryAreAtLeastAsMeanAsTheFeatureSays()
	{
		Assert.Equal(0.8f, Mod.Spawn<Lizard>(Mod.Story(), "GreenLizard", 14).spawnDataEvil);
		Assert.Equal(0f, Mod.Spawn<Lizard>(Mod.Story("White"), "GreenLizard", 14).spawnDataEvil);
	}

	[Fact]
	public void AnErrorInTheLizardAiIsLoggedAndTheGameGoesOn()
	{
		var lizard = Mod.Spawn<Lizard>(Mod.Story(), "GreenLizard", 14);
		// With no room the LizardAI update fails. Debug.LogError writes to Console.Error, so the
		// test captures that stream and restores it in finally.
		lizard.room = null;
		var errors = new StringWriter();
		TextWriter stderr = Console.Error;
		Console.SetError(errors);
		try { lizard.Update(false); }
		finally { Console.SetError(stderr); }
		Assert.Contains("[TheParasite] An error occured in the LizardAI Update function", errors.ToString());
	}
}
