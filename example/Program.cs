// The start: does the host's part. Loads the mod into the stand-in game as BepInEx does, runs the
// game's mod initialisation, plays a short story scene (or, given "arena", an arena scene) by
// calling the game's own methods, then runs each line of standard input as typed into DevConsole.
// Usage: dotnet run --project example -- [story|arena] [mod folder, default mod]
using System;
using System.Linq;
using System.Reflection;
using DevConsole;

// Any first argument other than "arena", a missing one included, ends up in Story, because the
// choice below tests for "arena" alone.
string mode = args.Length > 0 ? args[0] : "story";
// Set before the plug-in loads and before OnModsInit, since SlugBase's character load and every
// atlas load read their files from this folder.
Host.ModFolder = args.Length > 1 ? args[1] : "mod";

var rainWorld = new RainWorld();
// The mod's assembly is found by name, so it must be resolvable from the example's output; the
// list printed next holds every name in the console's command table at that moment.
var plugin = Host.LoadPlugin(Assembly.Load("TheParasite"));
Console.WriteLine($"Loaded plug-in {plugin.GetType().FullName}; commands: {string.Join(", ", GameConsole.commands.Keys)}");
// Run twice, as the printed line says; LoadAtlas appends to loadedAtlases on every call without
// checking for repeats, so an atlas name listed twice means the mod's init did that work again.
rainWorld.OnModsInit();
rainWorld.OnModsInit();
Console.WriteLine($"OnModsInit fired twice; atlases loaded: {string.Join(", ", Futile.atlasManager.loadedAtlases)}");

if (mode == "arena") Arena(); else Story();

Console.WriteLine("== Console: type a command, e.g. parasite_debug 1");
string line;
while ((line = Console.ReadLine()) != null) GameConsole.RunCommand(line);

void Story()
{
	// Both spawns below land in the first camera's room, and the later checks read that same room
	// and camera.
	RainWorldGame game = Host.StartStory(rainWorld, "Parasite");
	Room room = game.cameras[0].room;
	var player = (Player)game.Players[0].realizedCreature;
	// These three food are the number to compare with the food printed for the reborn body later.
	player.AddFood(3);
	var lizard = (Lizard)Host.Spawn(room, "GreenLizard", 14, 5).realizedCreature;
	Creature fly = Host.Spawn(room, "Fly", 20, 5).realizedCreature;

	Console.WriteLine($"== A lizard (meanness {lizard.spawnDataEvil}) bites the player");
	lizard.Bite(player.mainBodyChunk);
	Console.WriteLine($"player dead: {player.dead}, kill tag: {player.killTag}; lizard controlled: {lizard.abstractCreature.controlled}, holds: {lizard.grasps[0]?.grabbed}");
	Console.WriteLine($"camera follows: {game.cameras[0].followAbstractCreature}; sounds: {string.Join(", ", room.soundsPlayed)}; sparks: {room.updateList.OfType<Spark>().Count()}, shock waves: {room.updateList.OfType<ShockWave>().Count()}");

	Console.WriteLine($"pause menu's control map: {string.Join(" | ", new Menu.PauseMenu().controlMap.controlLabels.Select(l => l.text))}");

	Console.WriteLine("== Updates run; the lizard reads player 0's controls");
	// Creature.Update feeds a controlled creature from player 0's slot of this array, so the
	// lizard's input shows x 1 and pickup only if it is controlled; otherwise it stays null, which
	// the ?. in the print allows for.
	RWInput.inputs[0] = new Player.InputPackage { x = 1, pckp = true };
	for (int i = 0; i < 5; i++) game.Update();
	Console.WriteLine($"lizard input: x {lizard.inputWithDiagonals?.x}, pickup {lizard.inputWithDiagonals?.pckp}");

	Console.WriteLine("== The possessed lizard bites the fly");
	// AttemptBite bites only while JawOpen is at least 1 and biteDelay is 0, so the loop makes up
	// to ten tries and stops as soon as the fly is dead.
	for (int i = 0; i < 10 && !fly.dead; i++) lizard.AttemptBite(fly);
	// Player slot 0 is read again after the bites; comparing it with the old body tells whether
	// another body now fills that slot.
	var reborn = (Player)game.Players[0].realizedCreature;
	Console.WriteLine($"fly dead: {fly.dead}, kill tag: {fly.killTag}; lizard dead: {lizard.dead}, controlled: {lizard.abstractCreature.controlled}");
	Console.WriteLine($"reborn: {reborn != player}, {reborn.SlugCatClass} at {reborn.mainBodyChunk.pos} (lizard at {lizard.mainBodyChunk.pos}), food {reborn.playerState.foodInStomach}; camera follows: {game.cameras[0].followAbstractCreature}");

	Console.WriteLine("== Frames are drawn");
	// One update first, then a draw: DrawUpdate makes a sprite leaser for each drawable in the
	// room the first time it sees it, so the lookup below throws unless the new body's graphics
	// module is among the room's drawables.
	game.Update();
	game.cameras[0].DrawUpdate(1f);
	// Sprite indices follow PlayerGraphics.spriteElements, where 3 is HeadA0 and 9 is FaceA0;
	// depth is the sprite's place in its container's child list, which is its draw order.
	FSprite[] sprites = game.cameras[0].spriteLeasers[(IDrawable)reborn.graphicsModule].sprites;
	Console.WriteLine($"HUD owner is the new body: {game.cameras[0].hud.owner == reborn}; sprites: {sprites[3].element.name} {sprites[3].color} at depth {sprites[3].depth} (hips {sprites[5].depth}), {sprites[9].element.name}");

	Console.WriteLine("== With More Slugcats on, the new body throws a spear");
	// MSC stays false for every earlier step and is switched on only for this throw and the More
	// Slugcats check after it.
	ModManager.MSC = true;
	var spear = new Spear(new AbstractPhysicalObject(game.world, reborn.abstractCreature.pos, game.GetNewID()));
	// Grasp 0 is used, releasing whatever it held; ThrowObject then marks a held weapon Thrown and
	// releases it, so without a hook in the way the spear prints Thrown.
	reborn.Grab(spear, 0, 0, Creature.Grasp.Shareability.CanNotShare, 0.5f, true, false);
	reborn.ThrowObject(0, false);
	Console.WriteLine($"spear {spear.mode}; Parasite from More Slugcats: {SlugcatStats.IsSlugcatFromMSC(reborn.SlugCatClass)}");
}

void Arena()
{
	// Arena session with two players; Players[0] and Players[1] are cast to Player, so both must
	// be realized bodies.
	RainWorldGame game = Host.StartArena(rainWorld, "Parasite", 2);
	Room room = game.cameras[0].room;
	var player0 = (Player)game.Players[0].realizedCreature;
	var player1 = (Player)game.Players[1].realizedCreature;
	var lizard = (Lizard)Host.Spawn(room, "GreenLizard", 24, 5).realizedCreature;
	Host.Spawn(room, "Fly", 21, 5);
	Host.Spawn(room, "BigSpider", 40, 5);
	// DrawUpdate passes this position to each drawable and the player sprites subtract it, so with
	// the camera at x 100 a body at world x 290 is drawn at x 190.
	game.cameras[0].pos = new UnityEngine.Vector2(100f, 0f);

	Console.WriteLine("== Player 1 kills player 0");
	player0.Violence(player1.mainBodyChunk, null, player0.mainBodyChunk, null, Creature.DamageType.Stab, 1f, 0f);
	Console.WriteLine($"player 0 dead: {player0.dead}, kill tag: {player0.killTag}; lizard (nearest to player 1) controlled: {lizard.abstractCreature.controlled}");
	game.cameras[0].DrawUpdate(1f);
	PrintMarkers(game);

	Console.WriteLine("== The possessed lizard bites player 1");
	for (int i = 0; i < 10 && !player1.dead; i++) lizard.AttemptBite(player1);
	// The arena session's player list is the same one game.Players returns; slot 0 is read again
	// to see whether player 0 now has a new body.
	var reborn = (Player)game.GetArenaGameSession.Players[0].realizedCreature;
	Console.WriteLine($"player 1 dead: {player1.dead}; lizard dead: {lizard.dead}; player 0 reborn: {reborn != player0} as {reborn.SlugCatClass} (player {reborn.playerState.playerNumber})");
	game.cameras[0].DrawUpdate(1f);
	PrintMarkers(game);
	// The flag printed next is true only if the original GameOver ran, since that body is what
	// sets it.
	game.GameOver(null);
	Console.WriteLine($"game over processed in arena: {game.gameOver}");
}

void PrintMarkers(RainWorldGame game)
{
	// The mod's HUD part adds a glow and a marker sprite for each of the four player slots.
	var nodes = game.cameras[0].hud.fContainers[1].children.OfType<FSprite>().ToList();
	// Each slot has two sprites, glow then marker, so slot s's marker is child 2s+1 (slot 3's is
	// child 7); the container needs at least eight sprite children, and hidden markers are not
	// printed.
	for (int slot = 0; slot < 4; slot++)
		if (nodes[2 * slot + 1].isVisible) Console.WriteLine($"marker of player {slot}: at ({nodes[2 * slot + 1].x:F1}, {nodes[2 * slot + 1].y:F1}), colour {nodes[2 * slot + 1].color}");
}
