/*
 * Checks how the Parasite looks and plays: its head and face sprites and colour, when it throws
 * spears, counting as a More Slugcats slugcat, and the pause menu's control labels while it
 * possesses a creature.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace TheParasite.Tests;

public class LookTests : IDisposable
{
	/// <summary>
	/// Undoes the MSC flag the spear test changes and the mod's static state, since every test
	/// shares both.
	/// </summary>
	public void Dispose()
	{
		ModManager.MSC = false;
		Mod.Reset();
	}

	/// <summary>
	/// Draws two frames, at timeStacker 0 and 1, then returns the sprites leased for player 0's
	/// graphics module.
	/// </summary>
	static FSprite[] Drawn(RainWorldGame game)
	{
		game.cameras[0].DrawUpdate(0f);
		game.cameras[0].DrawUpdate(1f);
		return game.cameras[0].spriteLeasers[(IDrawable)Mod.Player(game).graphicsModule].sprites;
	}

	[Fact]
	public void ParasiteHeadAndFaceUseTheAtlasAndTheHeadIsColouredInStoryAboveTheHips()
	{
		FSprite[] sprites = Drawn(Mod.Story());
		Assert.Equal("ParasiteHeadA0", sprites[3].element.name);
		Assert.Equal("ParasiteFaceA0", sprites[9].element.name);
		Assert.Equal(new Color(0x5B / 255f, 0x24 / 255f, 0x0B / 255f), sprites[3].color);
		Assert.True(sprites[3].depth > sprites[5].depth && sprites[3].depth > sprites[6].depth);

		// Arena play leaves the head white, and a White story keeps every default sprite element
		// name.
		Assert.Equal(Color.white, Drawn(Mod.Arena(1))[3].color);
		FSprite[] white = Drawn(Mod.Story("White"));
		Assert.Equal(PlayerGraphics.spriteElements, white.Select(s => s.element.name));
	}

	[Fact]
	public void ParasiteTossesASpearOnlyInAStoryWithMoreSlugcats()
	{
		// Each tuple is (MSC on, story, spear, thrown). Only MSC with a story and a spear keeps
		// the weapon unthrown; changing any one flag lets it be thrown, yet the hand empties every
		// time.
		foreach (var (msc, story, spear, thrown) in new[] { (true, true, true, false), (true, true, false, true), (true, false, true, true), (false, true, true, true) })
		{
			ModManager.MSC = msc;
			RainWorldGame game = story ? Mod.Story() : Mod.Arena(1);
			Player player = Mod.Player(game);
			var apo = new AbstractPhysicalObject(game.world, player.abstractCreature.pos, game.GetNewID());
			Weapon weapon = spear ? new Spear(apo) : new Weapon(apo);
			player.Grab(weapon, 0, 0, Creature.Grasp.Shareability.CanNotShare, 0.5f, true, false);
			player.ThrowObject(0, false);
			Assert.Equal(thrown, weapon.mode == Weapon.Mode.Thrown);
			Assert.Null(player.grasps[0]);
		}
	}

	[Fact]
	public void ParasiteCountsAsAMoreSlugcatsSlugcat()
	{
		Assert.True(SlugcatStats.IsSlugcatFromMSC(new SlugcatStats.Name("Parasite")));
		Assert.True(SlugcatStats.IsSlugcatFromMSC(new SlugcatStats.Name("Gourmand")));
		Assert.False(SlugcatStats.IsSlugcatFromMSC(SlugcatStats.Name.White));
	}

	[Fact]
	public void ControlMapShowsThePossessedCreaturesActions()
	{
		Mod.Story();
		// Skip(3) drops the first three labels. The rest change once the Parasite possesses a
		// lizard.
		Assert.Equal(new[] { "Pick up / Eat", "Jump", "Throw" }, new Menu.PauseMenu().controlMap.controlLabels.Skip(3).Select(l => l.text));
		Mod.Possessed();
		Assert.Equal(new[] { "Bite", "Jump", "Tongue" }, new Menu.PauseMenu().controlMap.controlLabels.Skip(3).Select(l => l.text));
	}
}
