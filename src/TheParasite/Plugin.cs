/*
 * A BepInEx plugin that registers hooks on player, creature, HUD, menu and shelter events, many of
 * which hand off to handlers in Possession. The handlers here throw spears differently in story
 * mode, redraw the head and face with Parasite sprites, relabel the control map, and add a
 * PluginHud to each HUD. Possession state is shared through two static dictionaries:
 * controllingPlayer maps each controlled creature to its player, and timers maps creatures to
 * pending Timers. Closing a shelter door, starting from the slugcat select menu, restarting or
 * exiting from the pause menu, and starting an arena session all dispose the timers and clear both
 * maps.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using BepInEx;
using SlugBase.Features;
using static GraphicsModule;
using static SlugBase.Features.FeatureTypes;
using UnityEngine;
using static Menu.SlugcatSelectMenu;
using Color = UnityEngine.Color;
using System.Threading;
using static TheParasite.PluginHud;

using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace TheParasite;

[BepInPlugin(MOD_ID, "The Parasite", "1.0.2")]
class Plugin : BaseUnityPlugin
{	
	private const string MOD_ID = "ixtato.theparasite";
	/// <summary>
	/// Indices into the player's sLeaser.sprites used by DrawSprites for the head, hips, tail tip
	/// and face.
	/// </summary>
	private const int HEAD = 3;
	private const int HIPS = 5;
	private const int TAIL_TIP = 6;
	private const int FACE = 9;
	/// <summary>
	/// SlugBase features are read per player with TryGet, which gives false when the slugcat does
	/// not set the key.
	/// </summary>
	public static readonly PlayerFeature<bool> PossessesOnDeath = PlayerBool("theparasite/possesses_on_death");
	public static readonly PlayerFeature<bool> InstantKill = PlayerBool("theparasite/instant_kill");
	public static readonly PlayerFeature<bool> NoSpearInCampaign = PlayerBool("theparasite/no_spear_in_campaign");
    public static readonly PlayerFeature<bool> ParasiteHead = PlayerBool("theparasite/parasite_head");
	public static readonly GameFeature<float> MeanLizards = GameFloat("theparasite/mean_lizards");
	/// <summary>
	/// Keyed by the abstract creature being controlled; PluginHud finds creatures here by the
	/// controlling player's player number.
	/// </summary>
	public static Dictionary<AbstractCreature, Player> controllingPlayer = new Dictionary<AbstractCreature, Player>();

	/// <summary>
	/// Timers are disposed before the map is cleared, so none fires after a reset.
	/// </summary>
	public static Dictionary<AbstractCreature, Timer> timers = new Dictionary<AbstractCreature, Timer>();

	/// <summary>
	/// FindObjectOfType searches the loaded scene on every access instead of caching the instance.
	/// </summary>
	public static RainWorld RainWorldInstance => FindObjectOfType<RainWorld>();

	public void OnEnable()
    {
        // Any exception from registering the console command is swallowed, so the hook
        // registrations below still run.
        try
        {
			RegisterCommands();
        }
        catch { }
		// LoadResources runs after the game's own mod init, and only once per launch.
		On.RainWorld.OnModsInit += Extras.WrapInit(LoadResources);

        On.Player.Die += Possession.Player_Die;
		On.Player.DeathByBiteMultiplier += Possession.Player_DeathByBiteMultiplier;
		On.Player.Update += Possession.Player_Update;
		On.Player.ThrowObject += Player_ThrowObject;

		On.PlayerGraphics.DrawSprites += PlayerGraphics_DrawSprites;

		On.RainWorldGame.GameOver += Possession.RainWorldGame_GameOver;

		On.Creature.SafariControlInputUpdate += Possession.Creature_SafariControlInputUpdate;
		On.Creature.Violence += Possession.Creature_Violence;
		On.Creature.Grab += Possession.Creature_Grab;
		On.Creature.Die += Possession.Creature_Die;
		On.Creature.Update += Possession.Creature_Update;

		On.Lizard.AttemptBite += Possession.Lizard_AttemptBite;
		On.Lizard.ctor += Possession.Lizard_ctor;

		On.Centipede.Shock += Possession.Centipede_Shock;

		On.BigSpider.Collide += Possession.BigSpider_Collide;

		On.HUD.HUD.InitSinglePlayerHud += HUD_InitSinglePlayerHud;
		On.HUD.HUD.InitMultiplayerHud += HUD_InitMultiplayerHud;

		On.HUD.HUD.Update += HUD_Update;

		On.ArenaSitting.SessionStartReset += ArenaSitting_SessionStartReset;

		On.Menu.PauseMenu.Singal += PauseMenu_Singal;

		On.Menu.SlugcatSelectMenu.Singal += SlugcatSelectMenu_Singal;

		On.Menu.ControlMap.ctor += ControlMap_ctor;
        On.SlugcatStats.IsSlugcatFromMSC += Possession.SlugcatStats_IsSlugcatFromMSC;

		On.ShelterDoor.Close += ShelterDoor_Close;

		On.LizardAI.Update += Possession.LizardAI_Update;
	}

	private void Player_ThrowObject(On.Player.orig_ThrowObject orig, Player self, int grasp, bool eu)
	{
		ConsoleWrite("ThrowObject : " + self.grasps[grasp].grabbed);
        // All of these must hold: the feature is set to true, More Slugcats is active, the held
        // object is a Spear, and the session is a story session. The spear is then tossed rather
        // than thrown and the grasp is emptied before orig runs with the same index.
        if(NoSpearInCampaign.TryGet(self, out var noSpear) && noSpear && self.grasps[grasp].grabbed is Weapon && ModManager.MSC && self.grasps[grasp].grabbed is Spear && self.room.game.IsStorySession)
        {
			ConsoleWrite("TossObject");
            self.TossObject(grasp, eu);
            self.grasps[grasp] = null;
        }
        ConsoleWrite("NoSpearInCampaign : " + noSpear);
		orig(self, grasp, eu);
    }

	
	/// <summary>
	/// Loads the atlas that supplies the Parasite-prefixed elements that DrawSprites switches to.
	/// </summary>
	void LoadResources(RainWorld rainWorld)
	{
		Futile.atlasManager.LoadAtlas("atlases/parasitesprites");
	}
	private void PlayerGraphics_DrawSprites(On.PlayerGraphics.orig_DrawSprites orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
	{
		// The vanilla draw runs first, so the changes below override its sprite state on every
		// frame.
		orig(self, sLeaser, rCam, timeStacker, camPos);
		FSprite head = sLeaser.sprites[HEAD];
		if ( ParasiteHead.TryGet(self.player, out bool customSprite) && customSprite)
		{
			// The head has to draw above the hips and tail tip; both are moved behind it whenever
			// its depth is not above the hips.
			if (sLeaser.sprites[HEAD].depth <= sLeaser.sprites[HIPS].depth)
			{
				sLeaser.sprites[HIPS].MoveBehindOtherNode(head);
				sLeaser.sprites[TAIL_TIP].MoveBehindOtherNode(head);
			}
			// The prefix is only added when missing, so later frames don't stack it; an element
			// named HeadA0 becomes ParasiteHeadA0.
			if(!head.element.name.Contains("Parasite")){
			    head.SetElementByName("Parasite"+head.element.name);
        	}

			// The hex string is parsed again on every frame; the result is the story-mode head
			// colour.
			ColorUtility.TryParseHtmlString("#5B240B", out Color color);
			// The head colour is forced only in story sessions, so arena colours stay as they are.
			if(sLeaser.sprites[HEAD].color != color && rCam.room!=null && rCam.room.world.game.IsStorySession)
			{
				sLeaser.sprites[HEAD].color = color; 
			}
			FSprite face = sLeaser.sprites[FACE];
			if(!face.element.name.Contains("Parasite")){
			    face.SetElementByName("Parasite"+face.element.name);
        	}
		}
	}

	private void ControlMap_ctor(On.Menu.ControlMap.orig_ctor orig, Menu.ControlMap self, Menu.Menu menu, Menu.MenuObject owner, Vector2 pos, Options.ControlSetup.Preset preset, bool showPickupInstructions)
	{
		// After the vanilla map is built, labels 3, 4 and 5 are swapped for the safari actions of
		// the creature the camera follows.
		orig(self, menu, owner, pos, preset, showPickupInstructions);
		ConsoleWrite("ControlMap Created");
		// currentMainLoop is only a RainWorldGame while in a game, so in menus the cast gives null
		// and nothing is relabelled.
		RainWorldGame game = RainWorldInstance.processManager.currentMainLoop as RainWorldGame;
        if (game != null && game.IsStorySession && game.cameras[0] != null && game.cameras[0].followAbstractCreature != null && game.cameras[0].followAbstractCreature.controlled)
		{
			ConsoleWrite("Texte 3 : " + self.controlLabels[4]?.text);
			ConsoleWrite("Texte 3 : " + self.controlLabels[3]?.text);
			ConsoleWrite("Texte 3 : " + self.controlLabels[5]?.text);
			if (self.controlLabels?[3]?.text != null)
			{
				
				// Each label text comes from the followed creature's template action, translated
				// and with line breaks parsed.
				self.controlLabels[3].text = self.ParseLineBreaks(self.TranslateSafariAction(game.cameras[0].followAbstractCreature.creatureTemplate.pickupAction)); // Pick Up or Bite
				
			}
			if (self.controlLabels?[3]?.text != null)
			{
				
				self.controlLabels[4].text = self.ParseLineBreaks(self.TranslateSafariAction(game.cameras[0].followAbstractCreature.creatureTemplate.jumpAction)); // Swap or Jump
				
			}
			if (self.controlLabels?[3]?.text != null)
			{
				
				self.controlLabels[5].text = self.ParseLineBreaks(self.TranslateSafariAction(game.cameras[0].followAbstractCreature.creatureTemplate.throwAction)); // Throw or grip
				
			}
		}
	}

	private void ShelterDoor_Close(On.ShelterDoor.orig_Close orig, ShelterDoor self)
	{
		// The reset happens after the vanilla close, so the cycle ends with no controlled
		// creatures, timers or storyPlayer.
		orig(self);
		controllingPlayer.Clear();
		// ToList copies the entries before each timer is disposed.
		timers.ToList().ForEach(x => x.Value.Dispose());
		timers.Clear();
		Possession.storyPlayer = null;
	}

	private void SlugcatSelectMenu_Singal(On.Menu.SlugcatSelectMenu.orig_Singal orig, Menu.SlugcatSelectMenu self, Menu.MenuObject sender, string message)
	{
		orig(self, sender, message);
		// Only the START message from the select menu resets state; other signals just pass
		// through to orig.
		if (message == "START")
		{
			controllingPlayer.Clear();
			timers.ToList().ForEach(x => x.Value.Dispose());
			timers.Clear();
			Possession.storyPlayer = null;
		}
	}

	private void PauseMenu_Singal(On.Menu.PauseMenu.orig_Singal orig, Menu.PauseMenu self, Menu.MenuObject sender, string message)
	{
		orig(self, sender, message);
		// Restart and both exit messages end the session, so control state and storyPlayer are
		// reset.
		if (message == "RESTART" || message == "EXIT" || message == "YES_EXIT")
		{
			controllingPlayer.Clear();
			timers.ToList().ForEach(x => x.Value.Dispose());
			timers.Clear();
			Possession.storyPlayer = null;
		}
	}

	private void ArenaSitting_SessionStartReset(On.ArenaSitting.orig_SessionStartReset orig, ArenaSitting self)
	{
		orig(self);
		// Arena resets leave Possession.storyPlayer untouched, unlike the story resets above.
		controllingPlayer.Clear();
		timers.ToList().ForEach(x => x.Value.Dispose());
		timers.Clear();
	}

	private void HUD_InitMultiplayerHud(On.HUD.HUD.orig_InitMultiplayerHud orig, HUD.HUD self, ArenaGameSession session)
	{
		orig(self, session);
		// The marker HUD goes into fContainers[1], in arena and in single-player HUDs alike.
		self.AddPart(new PluginHud(self, self.fContainers[1]));
	}

	private void HUD_InitSinglePlayerHud(On.HUD.HUD.orig_InitSinglePlayerHud orig, HUD.HUD self, RoomCamera cam)
	{
		orig(self, cam);
		self.AddPart(new PluginHud(self, self.fContainers[1]));
	}

	private void HUD_Update(On.HUD.HUD.orig_Update orig, HUD.HUD self)
	{
		// The owner is swapped before orig, so the HUD update reads Possession.storyPlayer instead
		// of the player it was built for; non-Player owners are left alone.
		if(Possession.storyPlayer != null && self.owner is Player)
		{
			self.owner = Possession.storyPlayer;
		}
		orig(self);
	}


    private void RegisterCommands()
    {
        // Registers the parasite_debug console command with autocomplete for 1 and 2; exceptions
        // inside the command are reported in red.
        new DevConsole.Commands.CommandBuilder("parasite_debug")
        .Run(args =>
       {
           try
           {
               DebugCommand(args);
           }
           catch { ConsoleWrite("Error in command", Color.red); }
       })
        .AutoComplete(new string[][] 
        { 
            new string[] { "1", "2" } 
        })
        .Register();
    }

    private void DebugCommand(string[] args)
    {
        // With no arguments an error is printed; arguments other than 1 or 2 print nothing.
        if (args.Length == 0)
        {
            ConsoleWrite("Error: invalid parameter", Color.red);
            return;
        }
        if (args[0] == "1")
        {
            ConsoleWrite("DebugCommand[1] : hello world", Color.green);
        }
        else if (args[0] == "2")
        {
            ConsoleWrite("DebugCommand[1] : hello world", Color.green);
        }
    }
	/// <summary>
	/// Exceptions are swallowed so logging calls never break gameplay code when the dev console
	/// cannot be written to.
	/// </summary>
	public static void ConsoleWrite(string message, Color color)
	{
        try
        {
            GameConsoleWriteLine(message, color);
		}
        catch { }
    }

	public static void ConsoleWrite(string message = "")
	{
        try
        {
            GameConsoleWriteLine(message, Color.white);
		}
        catch { }
	}
    /// <summary>
    /// Keeping the DevConsole call in its own method means a failure to resolve that type surfaces
    /// inside the callers' try blocks.
    /// </summary>
    private static void GameConsoleWriteLine(string message, Color color)
    {
		DevConsole.GameConsole.WriteLine(message, color);
    }

	/// <summary>
	/// Converts seconds to milliseconds for Timer periods, e.g. 5 gives 5000.
	/// </summary>
	public static int SecondsToMilliseconds(int seconds)
	{
		return seconds*1000;
	}

	public static void TimerEndGameOver(Creature creature)
	{
		// Game over is triggered with no dependent player first, then the creature is killed.
		creature.room.game.GameOver(null);
		creature.Die();
	}
}
