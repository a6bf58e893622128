// Stand-in for Rain World itself: the game, its sessions, world, rooms, camera, effects and the
// static tables the mod reads. It does the plain work that the mod's hooks and the host's scene
// reach, and no more.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RainWorld : MonoBehaviour
{
	public ProcessManager processManager = new();
	/// <summary>
	/// Only FlatLight is present here, where Rain World loads all of its shaders; looking up any
	/// other name throws.
	/// </summary>
	public Dictionary<string, FShader> Shaders = new() { ["FlatLight"] = new FShader { name = "FlatLight" } };
	// SlugBase reads its characters when the game initialises its mods.
	public void OnModsInit() => On.RainWorld.Call_OnModsInit(this, s => SlugBase.Characters.Load(Host.ModFolder));
}

public class ProcessManager { public MainLoopProcess currentMainLoop; }

public class MainLoopProcess { }

public class RainWorldGame : MainLoopProcess
{
	public RainWorld rainWorld;
	public GameSession session;
	public World world;
	public RoomCamera[] cameras = new RoomCamera[1];
	public bool gameOver;
	int lastID;
	public RainWorldGame(RainWorld rainWorld)
	{
		this.rainWorld = rainWorld;
		rainWorld.processManager.currentMainLoop = this;
		world = new World(this);
	}
	public List<AbstractCreature> Players => session.Players;
	public bool IsStorySession => session is StoryGameSession;
	public bool IsArenaSession => session is ArenaGameSession;
	public ArenaGameSession GetArenaGameSession => session as ArenaGameSession;
	public EntityID GetNewID() => new(-1, ++lastID);
	public void GameOver(Creature.Grasp dependentOnGrasp) => On.RainWorldGame.Call_GameOver(this, dependentOnGrasp, (s, g) => s.gameOver = true);
	public void Update()
	{
		foreach (AbstractRoom room in world.abstractRooms) room.realizedRoom.Update();
		cameras[0]?.hud?.Update();
	}
}

public class GameSession
{
	public RainWorldGame game;
	public List<AbstractCreature> Players = new();
	public GameSession(RainWorldGame game) => this.game = game;
}

public class StoryGameSession : GameSession
{
	public SlugcatStats.Name saveStateNumber;
	public StoryGameSession(SlugcatStats.Name saveStateNumber, RainWorldGame game) : base(game) => this.saveStateNumber = saveStateNumber;
}

public class ArenaGameSession : GameSession
{
	public ArenaSitting arenaSitting = new();
	public ArenaGameSession(RainWorldGame game) : base(game) { }
}

public class ArenaSitting
{
	public void SessionStartReset() => On.ArenaSitting.Call_SessionStartReset(this, s => { });
}

public class World
{
	public RainWorldGame game;
	public List<AbstractRoom> abstractRooms = new();
	public World(RainWorldGame game) => this.game = game;
}

public record struct WorldCoordinate(int room, int x, int y);

public record struct EntityID(int spawner, int number);

public class AbstractRoom
{
	public string name;
	public int index;
	public Room realizedRoom;
	public List<AbstractPhysicalObject> entities = new();
	public AbstractRoom(string name, World world)
	{
		this.name = name;
		index = world.abstractRooms.Count;
		world.abstractRooms.Add(this);
		realizedRoom = new Room(world, this);
	}
	public void AddEntity(AbstractPhysicalObject entity) => entities.Add(entity);
}

public class Room
{
	public RainWorldGame game;
	public World world;
	public AbstractRoom abstractRoom;
	public float darkness;
	public List<UpdatableAndDeletable> updateList = new();
	public List<PhysicalObject>[] physicalObjects = { new(), new(), new() };
	public List<IDrawable> drawableObjects = new();
	public List<SoundID> soundsPlayed = new();
	public Room(World world, AbstractRoom abstractRoom) { game = world.game; this.world = world; this.abstractRoom = abstractRoom; }

	public void AddObject(UpdatableAndDeletable obj)
	{
		obj.room = this;
		updateList.Add(obj);
		if (obj is not PhysicalObject physicalObject) return;
		// Every physical object goes into layer 0 here, where Rain World files it under the
		// object's own collision layer.
		physicalObjects[0].Add(physicalObject);
		if (physicalObject.graphicsModule is IDrawable drawable) drawableObjects.Add(drawable);
	}

	public void RemoveObject(UpdatableAndDeletable obj)
	{
		updateList.Remove(obj);
		if (obj is not PhysicalObject physicalObject) return;
		physicalObjects[0].Remove(physicalObject);
		drawableObjects.Remove(physicalObject.graphicsModule as IDrawable);
	}

	public void Update()
	{
		foreach (UpdatableAndDeletable obj in updateList.ToList()) if (!obj.slatedForDeletetion) obj.Update(false);
		foreach (UpdatableAndDeletable obj in updateList.Where(o => o.slatedForDeletetion).ToList()) RemoveObject(obj);
	}

	public float Darkness(Vector2 pos) => darkness;
	/// <summary>
	/// No sound is played here, unlike Rain World, which plays it; each overload only records the
	/// ID in soundsPlayed, which the host prints.
	/// </summary>
	public void PlaySound(SoundID soundId, float pan, float vol, float pitch) => soundsPlayed.Add(soundId);
	public void PlaySound(SoundID soundId, BodyChunk chunk) => soundsPlayed.Add(soundId);
	public void PlaySound(SoundID soundId, BodyChunk chunk, bool loop, float vol, float pitch) => soundsPlayed.Add(soundId);
	public WorldCoordinate GetWorldCoordinate(Vector2 pos) => new(abstractRoom.index, (int)(pos.x / 20f), (int)(pos.y / 20f));
	public Vector2 MiddleOfTile(WorldCoordinate pos) => new(pos.x * 20f + 10f, pos.y * 20f + 10f);
}

public interface IDrawable
{
	void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam);
	void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
}

public class RoomCamera
{
	public RainWorldGame game;
	public Room room;
	public Vector2 pos;
	public AbstractCreature followAbstractCreature;
	public HUD.HUD hud;
	public FContainer container = new();
	public Dictionary<IDrawable, SpriteLeaser> spriteLeasers = new();
	public RoomCamera(RainWorldGame game, Room room) { this.game = game; this.room = room; }

	public void DrawUpdate(float timeStacker)
	{
		foreach (IDrawable drawable in room.drawableObjects)
		{
			if (!spriteLeasers.TryGetValue(drawable, out SpriteLeaser sLeaser)) spriteLeasers[drawable] = sLeaser = new SpriteLeaser(drawable, this);
			drawable.DrawSprites(sLeaser, this, timeStacker, pos);
		}
		hud?.Draw(timeStacker);
	}

	public class SpriteLeaser
	{
		public FSprite[] sprites;
		public SpriteLeaser(IDrawable obj, RoomCamera rCam) => obj.InitiateSprites(this, rCam);
	}
}

public class UpdatableAndDeletable
{
	public Room room;
	public bool slatedForDeletetion;
	public virtual void Update(bool eu) { }
	public void Destroy() => slatedForDeletetion = true;
}

public class Spark : UpdatableAndDeletable
{
	/// <summary>
	/// The arguments are dropped and the spark neither moves nor draws, unlike Rain World's Spark;
	/// only its presence in a room's update list is counted.
	/// </summary>
	public Spark(Vector2 pos, Vector2 vel, Color color, object lizard, int standardLifeTime, int exceptionalLifeTime) { }
}

public class ShockWave : UpdatableAndDeletable
{
	public ShockWave(Vector2 pos, float size, float intensity, int lifeTime, bool highLayer) { }
}

public class WaterDrip : UpdatableAndDeletable
{
	public WaterDrip(Vector2 pos, Vector2 vel, bool waterColor) { }
}

public class LightSource : UpdatableAndDeletable
{
	public Vector2? setPos;
	public float? setRad, setAlpha;
	public float affectedByPaletteDarkness;
	public Color color;
	public LightSource(Vector2 pos, bool environmentalLight, Color color, UpdatableAndDeletable tiedToObject) { setPos = pos; this.color = color; }
}

public class ShelterDoor : UpdatableAndDeletable
{
	public bool closing;
	public void Close() => On.ShelterDoor.Call_Close(this, s => s.closing = true);
}

public enum SoundID { Moon_Wake_Up_Swarmer_Ping, Lizard_Jaws_Shut_Miss_Creature, Daddy_Digestion_Init, Big_Spider_Grab_Creature, Big_Spider_Slash_Creature, Big_Spider_Jump }

public static class ModManager
{
	public static bool MSC, MMF;
}

public static class RWInput
{
	// The input the host sets for each player number.
	public static Player.InputPackage[] inputs = new Player.InputPackage[4];
	/// <summary>
	/// The RainWorld argument is ignored and no controller is read: the value set in inputs for
	/// that number is returned, where Rain World reads the player's actual controls.
	/// </summary>
	public static Player.InputPackage PlayerInput(int playerNumber, RainWorld rainWorld) => inputs[playerNumber];
}

public class ExtEnum<T> where T : ExtEnum<T>
{
	public static readonly ExtEnumType values = new();
	public readonly string value;
	public ExtEnum(string value, bool register = false)
	{
		this.value = value;
		if (register && !values.entries.Contains(value)) values.entries.Add(value);
	}
	public static bool operator ==(ExtEnum<T> a, ExtEnum<T> b) => a?.value == b?.value;
	public static bool operator !=(ExtEnum<T> a, ExtEnum<T> b) => !(a == b);
	public override bool Equals(object obj) => obj is ExtEnum<T> other && other.value == value;
	public override int GetHashCode() => value?.GetHashCode() ?? 0;
	public override string ToString() => value;
}

public class ExtEnumType
{
	public readonly List<string> entries = new();
	public string GetEntry(int index) => index >= 0 && index < entries.Count ? entries[index] : null;
}

public class SlugcatStats
{
	public class Name : ExtEnum<Name>
	{
		public static readonly Name White, Yellow, Red, Night;
		static Name() { White = new("White", true); Yellow = new("Yellow", true); Red = new("Red", true); Night = new("Night", true); }
		public Name(string value, bool register = false) : base(value, register) { }
	}

	static readonly string[] mscNames = { "Gourmand", "Artificer", "Rivulet", "Spear", "Saint" };
	public static bool IsSlugcatFromMSC(Name i) => On.SlugcatStats.Call_IsSlugcatFromMSC(i, n => mscNames.Contains(n?.value));
}

public class CreatureTemplate
{
	public string name, pickupAction, jumpAction, throwAction;
	public Func<AbstractCreature, World, Creature> realize;
	readonly string[] eats;
	public CreatureTemplate(string name, Func<AbstractCreature, World, Creature> realize, string pickupAction, string jumpAction, string throwAction, params string[] eats)
	{
		this.name = name; this.realize = realize; this.pickupAction = pickupAction; this.jumpAction = jumpAction; this.throwAction = throwAction; this.eats = eats;
	}
	public Relationship CreatureRelationship(CreatureTemplate crit) => eats.Contains(crit.name) ? new(Relationship.Type.Eats, 1f) : new(Relationship.Type.Ignores, 0f);

	public class Relationship
	{
		public Type type;
		public float intensity;
		public Relationship(Type type, float intensity) { this.type = type; this.intensity = intensity; }
		public enum Type { Ignores, Eats }
	}
}

public static class StaticWorld
{
	static readonly Dictionary<string, CreatureTemplate> templates = new CreatureTemplate[]
	{
		new("Slugcat", (a, w) => new Player(a, w), "Pick up", "Jump", "Throw", "Fly"),
		new("GreenLizard", (a, w) => new Lizard(a, w), "Bite", "Jump", "Tongue", "Slugcat", "Fly", "Spider", "BigSpider"),
		new("BigSpider", (a, w) => new BigSpider(a, w), "Grab", "Jump", "Drop", "Slugcat", "Fly", "Spider"),
		new("Spider", (a, w) => new Spider(a, w), "Bite", "Jump", "Drop", "Fly"),
		new("Centipede", (a, w) => new Centipede(a, w), "Shock", "Curl", "Drop", "Slugcat", "Fly"),
		new("Fly", (a, w) => new Fly(a, w), "Grab", "Flap", "Drop"),
		new("Leech", (a, w) => new Leech(a, w), "Bite", "Swim", "Drop", "Slugcat"),
	}.ToDictionary(t => t.name);
	public static CreatureTemplate GetCreatureTemplate(string name) => templates[name];
}

namespace RWCustom
{
	public static class Custom
	{
		public static Vector2 DegToVec(float deg) => new((float)Math.Sin(deg * Math.PI / 180.0), (float)Math.Cos(deg * Math.PI / 180.0));
		public static Vector2 RNV() => DegToVec(UnityEngine.Random.value * 360f);
		public static float Dist(Vector2 a, Vector2 b) => (a - b).magnitude;
		public static bool DistLess(Vector2 a, Vector2 b, float dist) => Dist(a, b) < dist;
		public static Vector2 DirVec(Vector2 from, Vector2 to) => Dist(from, to) > 0f ? (to - from) / Dist(from, to) : new Vector2(0f, 1f);
		public static float LerpMap(float val, float fromA, float fromB, float toA, float toB, float exponent) =>
			Mathf.Lerp(toA, toB, (float)Math.Pow(Mathf.Clamp01((val - fromA) / (fromB - fromA)), exponent));
	}
}
