// Stands in for BepInEx's chain-loader and the game's start of a session: loads a plug-in as
// BepInEx does, and lays out the rooms, creatures, camera and HUD that the example and tests play.
using System;
using System.Linq;
using System.Reflection;
using BepInEx;

public static class Host
{
	// The mod folder that Futile and SlugBase read.
	public static string ModFolder = "mod";

	public static BaseUnityPlugin LoadPlugin(Assembly assembly)
	{
		Type type = assembly.GetTypes().First(t => t.GetCustomAttribute<BepInPlugin>() != null);
		var plugin = (BaseUnityPlugin)Activator.CreateInstance(type, true);
		type.GetMethod("OnEnable").Invoke(plugin, null);
		return plugin;
	}

	// A story session as the given slugcat in one room, with that slugcat as player 0, a camera and
	// its HUD.
	public static RainWorldGame StartStory(RainWorld rainWorld, string character)
	{
		var game = new RainWorldGame(rainWorld);
		game.session = new StoryGameSession(new SlugcatStats.Name(character), game);
		Room room = StartRoom(game);
		Player player = (Player)Spawn(room, "Slugcat", 10, 5, 0, character).realizedCreature;
		game.cameras[0].hud = new HUD.HUD(new[] { new FContainer(), new FContainer() }, rainWorld, player);
		game.cameras[0].hud.InitSinglePlayerHud(game.cameras[0]);
		return game;
	}

	// An arena session in one room with the given players, all of one slugcat.
	public static RainWorldGame StartArena(RainWorld rainWorld, string character, int players)
	{
		var game = new RainWorldGame(rainWorld);
		var session = new ArenaGameSession(game);
		game.session = session;
		session.arenaSitting.SessionStartReset();
		Room room = StartRoom(game);
		for (int i = 0; i < players; i++) Spawn(room, "Slugcat", 10 + 10 * i, 5, i, character);
		game.cameras[0].hud = new HUD.HUD(new[] { new FContainer(), new FContainer() }, rainWorld, null);
		game.cameras[0].hud.InitMultiplayerHud(session);
		return game;
	}

	static Room StartRoom(RainWorldGame game)
	{
		Room room = new AbstractRoom("SU_A01", game.world).realizedRoom;
		game.cameras[0] = new RoomCamera(game, room);
		return room;
	}

	// A creature of the template at tile (x, y), realised in the room; with a character, a player
	// of that number, added to the session's players.
	public static AbstractCreature Spawn(Room room, string template, int x, int y, int playerNumber = -1, string character = null)
	{
		var crit = new AbstractCreature(room.world, StaticWorld.GetCreatureTemplate(template), null, new WorldCoordinate(room.abstractRoom.index, x, y), room.game.GetNewID());
		if (character != null)
		{
			crit.state = new PlayerState(crit, playerNumber, new SlugcatStats.Name(character), false);
			room.game.session.Players.Add(crit);
		}
		room.abstractRoom.AddEntity(crit);
		crit.RealizeInRoom();
		return crit;
	}
}
