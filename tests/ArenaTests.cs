/*
 * Plays arena games of two Parasite slugcats: a player killed by the other takes over a creature,
 * the game does not end while it does, and the player returns in its own slot. The possessed
 * creature takes its possessor's input, and HUD markers follow it. RWInput.inputs and
 * Plugin.controllingPlayer are static, so Dispose clears the inputs and calls Mod.Reset after each
 * test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace TheParasite.Tests;

public class ArenaTests : IDisposable
{
	public void Dispose()
	{
		RWInput.inputs = new Player.InputPackage[4];
		Mod.Reset();
	}

	// An arena game of two Parasites in which the killer player kills the other with a hit; the
	// lizard is the creature nearest to the killer that may be possessed.
	static (RainWorldGame, Lizard) Killed(int killer)
	{
		RainWorldGame game = Mod.Arena(2);
		Mod.Spawn<Fly>(game, "Fly", 21);
		var lizard = Mod.Spawn<Lizard>(game, "GreenLizard", 24);
		Mod.Spawn<BigSpider>(game, "BigSpider", 40);
		Player victim = Mod.Player(game, 1 - killer);
		victim.Violence(Mod.Player(game, killer).mainBodyChunk, null, victim.mainBodyChunk, null, Creature.DamageType.Stab, 1f, 0f);
		return (game, lizard);
	}

	/// <summary>
	/// The HUD's second container holds two children per player slot, and the marker is the second
	/// of them: slot 0 reads child 1, slot 1 reads child 3.
	/// </summary>
	static FSprite Marker(RainWorldGame game, int slot) => (FSprite)game.cameras[0].hud.fContainers[1].children[2 * slot + 1];

	[Fact]
	public void KilledByAPlayerTakesTheCreatureNearestTheKillerAndIsRebornInItsSlot()
	{
		var (game, lizard) = Killed(1);
		Player player0 = Mod.Player(game);
		Assert.True(player0.dead);
		Assert.Same(player0, Plugin.controllingPlayer[lizard.abstractCreature]);
		Assert.Same(lizard.abstractCreature, game.cameras[0].followAbstractCreature);
		// While a player is possessing a creature, GameOver leaves gameOver false.
		game.GameOver(null);
		Assert.False(game.gameOver);

		// A grab by the possessed lizard ends the possession: slot 0 then holds a new White
		// Player, numbered 0.
		lizard.Grab(Mod.Spawn<Fly>(game, "Fly", 30), 0, 0, Creature.Grasp.Shareability.CanNotShare, 0.5f, true, true);
		var reborn = (Player)game.GetArenaGameSession.Players[0].realizedCreature;
		Assert.NotSame(player0, reborn);
		Assert.Equal(0, reborn.playerState.playerNumber);
		Assert.Equal("White", reborn.SlugCatClass.value);

		// A new session's SessionStartReset leaves controllingPlayer empty, though Killed has just
		// added an entry.
		Killed(1).Item1.GetArenaGameSession.arenaSitting.SessionStartReset();
		Assert.Empty(Plugin.controllingPlayer);
	}

	[Fact]
	public void PossessedCreatureReadsItsPossessorsControlsOnlyWithSeveralPlayers()
	{
		RWInput.inputs[0].x = -1;
		RWInput.inputs[1].x = 1;
		var (_, lizard) = Killed(0);
		lizard.Update(false);
		// With killer 0, player 1 is in the lizard, so the lizard reads slot 1's x of 1. The story
		// lizard below reads slot 0's x of -1.
		Assert.Equal(1, lizard.inputWithDiagonals.Value.x);

		var (_, _, storyLizard) = Mod.Possessed();
		storyLizard.Update(false);
		Assert.Equal(-1, storyLizard.inputWithDiagonals.Value.x);
	}

	[Fact]
	public void MarkersShowAbovePossessedCreaturesInTheirPlayersColourAndHideOtherwise()
	{
		var (game, lizard) = Killed(0);
		game.cameras[0].pos = new Vector2(100f, 0f);
		game.cameras[0].DrawUpdate(1f);
		// The marker should sit 40 above and 0.01 right of the point a third of the way from chunk
		// 0 to chunk 1, less the camera position (100, 0).
		Vector2 anchor = Vector2.Lerp(lizard.bodyChunks[0].pos, lizard.bodyChunks[1].pos, 1f / 3f) - game.cameras[0].pos;
		Assert.True(Marker(game, 1).isVisible);
		Assert.Equal(anchor.x + 0.01f, Marker(game, 1).x, 3);
		Assert.Equal(anchor.y + 40f, Marker(game, 1).y, 3);
		Assert.Equal(PlayerGraphics.DefaultSlugcatColor(SlugcatStats.Name.Yellow), Marker(game, 1).color);
		Assert.False(Marker(game, 0).isVisible);

		var hides = new List<Action> { () => lizard.abstractCreature.InDen = true, () => lizard.inShortcut = true, () => lizard.room = null, () => lizard.dead = true };
		foreach (Action hide in hides)
		{
			(game, lizard) = Killed(0);
			hide();
			game.cameras[0].DrawUpdate(1f);
			Assert.False(Marker(game, 1).isVisible);
		}
	}

	[Fact]
	public void MarkersInterpolateFromTheLastPositionToTheNew()
	{
		var (game, lizard) = Killed(0);
		game.cameras[0].DrawUpdate(1f);
		float last = Marker(game, 1).x;
		foreach (BodyChunk chunk in lizard.bodyChunks) chunk.pos += new Vector2(20f, 0f);
		game.cameras[0].DrawUpdate(0.5f);
		// Each chunk moves 20 to the right, but drawing at timeStacker 0.5 moves the marker only
		// halfway, by 10.
		Assert.Equal(last + 10f, Marker(game, 1).x, 3);
	}
}
