// Stand-in for Rain World's objects and creatures: bodies made of chunks, grasps, kill tags,
// violence, safari control input, and the few creature kinds the mod names, each doing the plain
// work that the mod's hooks and the host's scene reach.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AbstractPhysicalObject
{
	public World world;
	public WorldCoordinate pos;
	public EntityID ID;
	public AbstractPhysicalObject(World world, WorldCoordinate pos, EntityID ID) { this.world = world; this.pos = pos; this.ID = ID; }
}

public class AbstractCreature : AbstractPhysicalObject
{
	public CreatureTemplate creatureTemplate;
	public Creature realizedCreature;
	public CreatureState state;
	public bool controlled, InDen;
	public AbstractCreature(World world, CreatureTemplate creatureTemplate, Creature realizedCreature, WorldCoordinate pos, EntityID ID) : base(world, pos, ID)
	{
		this.creatureTemplate = creatureTemplate;
		this.realizedCreature = realizedCreature;
	}

	// Places the body in the room of pos, facing right, making one only where none is yet.
	public void RealizeInRoom()
	{
		Room room = world.abstractRooms[pos.room].realizedRoom;
		realizedCreature ??= creatureTemplate.realize(this, world);
		for (int i = 0; i < realizedCreature.bodyChunks.Length; i++) realizedCreature.bodyChunks[i].pos = room.MiddleOfTile(pos) - new Vector2(i * 10f, 0f);
		room.AddObject(realizedCreature);
	}

	public override string ToString() => $"{creatureTemplate.name} {ID.number}";
}

public class CreatureState { }

public class PlayerState : CreatureState
{
	public int playerNumber, foodInStomach;
	public SlugcatStats.Name slugcatCharacter;
	public PlayerState(AbstractCreature crit, int playerNumber, SlugcatStats.Name slugcatCharacter, bool isGhost) { this.playerNumber = playerNumber; this.slugcatCharacter = slugcatCharacter; }
}

public class BodyChunk
{
	public PhysicalObject owner;
	public int index;
	public Vector2 pos, vel;
	public float mass, rad = 5f;
	public BodyChunk(PhysicalObject owner, int index, float mass) { this.owner = owner; this.index = index; this.mass = mass; }
}

public class PhysicalObject : UpdatableAndDeletable
{
	public AbstractPhysicalObject abstractPhysicalObject;
	public BodyChunk[] bodyChunks;
	public List<Creature.Grasp> grabbedBy = new();
	public GraphicsModule graphicsModule;
	public PhysicalObject(AbstractPhysicalObject abstractPhysicalObject, params float[] masses)
	{
		this.abstractPhysicalObject = abstractPhysicalObject;
		bodyChunks = masses.Select((mass, i) => new BodyChunk(this, i, mass)).ToArray();
	}
	public BodyChunk firstChunk => bodyChunks[0];
	public float TotalMass => bodyChunks.Sum(c => c.mass);
	public virtual void Collide(PhysicalObject otherObject, int myChunk, int otherChunk) { }

	public class Appendage { public class Pos { } }
}

public class Weapon : PhysicalObject
{
	public Mode mode;
	public Weapon(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject, 0.07f) { }
	public enum Mode { Free, Thrown }
}

public class Spear : Weapon
{
	public Spear(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject) { }
}

public class Creature : PhysicalObject
{
	public bool dead, inShortcut;
	public AbstractCreature killTag;
	public Grasp[] grasps;
	public Player.InputPackage? inputWithDiagonals, lastInputWithDiagonals;
	public Creature(AbstractCreature abstractCreature, World world, int graspCount, params float[] masses) : base(abstractCreature, masses)
	{
		abstractCreature.realizedCreature = this;
		grasps = new Grasp[graspCount];
	}
	public AbstractCreature abstractCreature => abstractPhysicalObject as AbstractCreature;
	public CreatureTemplate Template => abstractCreature.creatureTemplate;
	public BodyChunk mainBodyChunk => bodyChunks[0];
	public bool safariControlled => abstractCreature.controlled;
	/// <summary>
	/// Only the dead flag counts here; in Rain World a stunned creature is not conscious either.
	/// </summary>
	public bool Consious => !dead;
	/// <summary>
	/// Every creature gives white here, where Rain World's ShortCutColor varies by creature, a
	/// player giving its slugcat colour.
	/// </summary>
	public Color ShortCutColor() => Color.white;
	public void SetKillTag(AbstractCreature killer) => killTag = killer;

	public virtual void Die() => On.Creature.Call_Die(this, s => s.dead = true);

	public void Violence(BodyChunk source, Vector2? directionAndMomentum, BodyChunk hitChunk, PhysicalObject.Appendage.Pos hitAppendage, DamageType type, float damage, float stunBonus) =>
		On.Creature.Call_Violence(this, source, directionAndMomentum, hitChunk, hitAppendage, type, damage, stunBonus, (s, src, dir, chunk, app, t, dmg, stun) =>
		{
			if (src?.owner is Creature attacker) s.SetKillTag(attacker.abstractCreature);
			if (dmg >= 1f) s.Die();
		});

	public bool Grab(PhysicalObject obj, int graspUsed, int chunkGrabbed, Grasp.Shareability shareability, float dominance, bool overrideEquallyDominant, bool pacifying) =>
		On.Creature.Call_Grab(this, obj, graspUsed, chunkGrabbed, shareability, dominance, overrideEquallyDominant, pacifying, (s, o, g, chunk, share, dom, over, pac) =>
		{
			s.grasps[g]?.Release();
			s.grasps[g] = new Grasp(s, o, g, chunk);
			o.grabbedBy.Add(s.grasps[g]);
			if (o is Player player && s is not Player) player.dangerGrasp = s.grasps[g];
			return true;
		});

	public void SafariControlInputUpdate(int playerIndex) => On.Creature.Call_SafariControlInputUpdate(this, playerIndex, (s, i) =>
	{
		s.lastInputWithDiagonals = s.inputWithDiagonals;
		s.inputWithDiagonals = RWInput.PlayerInput(i, s.room.game.rainWorld);
	});

	public override void Update(bool eu) => On.Creature.Call_Update(this, eu, (s, e) =>
	{
		if (s.room == null) return;
		s.abstractCreature.pos = s.room.GetWorldCoordinate(s.mainBodyChunk.pos);
		if (s.safariControlled) s.SafariControlInputUpdate(0);
	});

	public enum DamageType { Stab, Bite }

	public class Grasp
	{
		public Creature grabber;
		public PhysicalObject grabbed;
		public int graspUsed, chunkGrabbed;
		public Grasp(Creature grabber, PhysicalObject grabbed, int graspUsed, int chunkGrabbed) { this.grabber = grabber; this.grabbed = grabbed; this.graspUsed = graspUsed; this.chunkGrabbed = chunkGrabbed; }
		public void Release()
		{
			if (grabber.grasps[graspUsed] == this) grabber.grasps[graspUsed] = null;
			grabbed.grabbedBy.Remove(this);
		}
		public enum Shareability { CanNotShare }
	}
}

public class Player : Creature, HUD.IOwnAHUD
{
	public SlugcatStats.Name SlugCatClass;
	public Player(AbstractCreature abstractCreature, World world) : base(abstractCreature, world, 2, 0.35f, 0.35f)
	{
		SlugCatClass = playerState.slugcatCharacter;
		graphicsModule = new PlayerGraphics(this);
	}
	public PlayerState playerState => abstractCreature.state as PlayerState;
	// A grasp on the player by a creature that is not a player: set by the grab, found anew on
	// each update.
	public Grasp dangerGrasp;
	public void AddFood(int add) => playerState.foodInStomach += add;
	public override void Die() => On.Player.Call_Die(this, s => base.Die());
	public override void Update(bool eu) => On.Player.Call_Update(this, eu, (s, e) =>
	{
		s.dangerGrasp = s.grabbedBy.FirstOrDefault(g => g.grabber is not Player);
		base.Update(e);
	});
	public float DeathByBiteMultiplier() => On.Player.Call_DeathByBiteMultiplier(this, s => 0.5f);

	public void ThrowObject(int grasp, bool eu) => On.Player.Call_ThrowObject(this, grasp, eu, (s, g, e) =>
	{
		if (s.grasps[g] == null) return;
		if (s.grasps[g].grabbed is Weapon weapon) weapon.mode = Weapon.Mode.Thrown;
		s.grasps[g].Release();
	});

	public void TossObject(int grasp, bool eu)
	{
		if (grasps[grasp].grabbed is Weapon weapon) weapon.mode = Weapon.Mode.Free;
		grasps[grasp].grabbed.firstChunk.vel = new Vector2(0f, 4f);
	}

	public struct InputPackage { public int x, y; public bool jmp, thrw, pckp; }
}

public class GraphicsModule { public PhysicalObject owner; }

public class PlayerGraphics : GraphicsModule, IDrawable
{
	// The 12 sprites in the vanilla order: head at 3, face at 9.
	public static readonly string[] spriteElements = { "BodyA", "HipsA", "Futile_White", "HeadA0", "LegsA0", "PlayerArm0", "PlayerArm0", "OnTopOfTerrainHand", "OnTopOfTerrainHand", "FaceA0", "Futile_White", "pixel" };
	public Player player;
	public PlayerGraphics(Player player) => owner = this.player = player;

	public void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
	{
		sLeaser.sprites = spriteElements.Select(name => new FSprite(name)).ToArray();
		foreach (FSprite sprite in sLeaser.sprites) rCam.container.AddChild(sprite);
	}

	public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) =>
		On.PlayerGraphics.Call_DrawSprites(this, sLeaser, rCam, timeStacker, camPos, (s, l, c, t, p) =>
		{
			for (int i = 0; i < l.sprites.Length; i++)
			{
				l.sprites[i].SetElementByName(spriteElements[i]);
				// Every sprite is put at the main body chunk's position less the camera position
				// and reset to its default element each frame; Rain World's PlayerGraphics places
				// each body part apart and picks head, face and limb elements by pose.
				l.sprites[i].x = s.player.mainBodyChunk.pos.x - p.x;
				l.sprites[i].y = s.player.mainBodyChunk.pos.y - p.y;
			}
		});

	public static Color DefaultSlugcatColor(SlugcatStats.Name i) => i?.value switch
	{
		"White" => new Color(1f, 1f, 1f),
		"Yellow" => new Color(1f, 1f, 0.45f),
		"Red" => new Color(1f, 0.45f, 0.45f),
		"Night" => new Color(0.1f, 0.1f, 0.3f),
		_ => Color.white,
	};
}

public class ArtificialIntelligence
{
	public Creature creature;
	public ArtificialIntelligence(Creature creature) => this.creature = creature;
	public CreatureTemplate.Relationship DynamicRelationship(AbstractCreature crit) => creature.Template.CreatureRelationship(crit.creatureTemplate);
}

public class LizardAI : ArtificialIntelligence
{
	public int lastRoom;
	public LizardAI(Lizard lizard) : base(lizard) { }
	public void Update() => On.LizardAI.Call_Update(this, s => s.lastRoom = s.creature.room.abstractRoom.index);
}

public class LizardBreedParams { public float biteChance = 1f, biteInFront = 20f, biteRadBonus = 10f, biteHomingSpeed = 1f, biteDominance = 0.5f; }

public class LizardTongue
{
	public bool Out;
	public State state;
	public void Retract() => Out = false;
	public enum State { Hidden, StuckInTerrain }
}

public class Lizard : Creature
{
	public LizardAI AI;
	public LizardBreedParams lizardParams = new();
	public LizardTongue tongue;
	public float spawnDataEvil;
	public int biteDelay, LegsGripping;
	public float JawOpen { get; set; }
	public bool JawReadyForBite => JawOpen >= 1f && biteDelay == 0;
	public Lizard(AbstractCreature abstractCreature, World world) : base(abstractCreature, world, 1, 0.4f, 0.4f, 0.4f) =>
		On.Lizard.Call_ctor(this, abstractCreature, world, (s, a, w) => s.AI = new LizardAI(s));

	public void AttemptBite(Creature creature) => On.Lizard.Call_AttemptBite(this, creature, (s, c) => { if (s.JawReadyForBite) s.Bite(c?.mainBodyChunk); });

	// Grabs the bitten creature; a bitten player dies when the roll is under the bite's dominance
	// times the player's multiplier.
	public void Bite(BodyChunk chunk)
	{
		if (chunk == null) return;
		Grab(chunk.owner, 0, chunk.index, Grasp.Shareability.CanNotShare, lizardParams.biteDominance, true, true);
		if (chunk.owner is Player player && Random.value < lizardParams.biteDominance * player.DeathByBiteMultiplier()) player.Die();
	}

	public override void Update(bool eu)
	{
		base.Update(eu);
		AI.Update();
	}
}

public class BigSpiderAI : ArtificialIntelligence
{
	public bool stayAway;
	public BigSpiderAI(BigSpider spider) : base(spider) { }
}

public class BigSpider : Creature
{
	public BigSpiderAI AI;
	public bool spitter;
	public float mandiblesCharged, jumpStamina = 1f, bounceSoundVol;
	public int canBite;
	public BodyChunk[,] grabChunks = new BodyChunk[2, 4];
	public BigSpider(AbstractCreature abstractCreature, World world) : base(abstractCreature, world, 1, 0.5f, 0.5f) => AI = new BigSpiderAI(this);
	/// <summary>
	/// The body behind the hook does nothing here, where Rain World's BigSpider.Collide can grab
	/// the creature it runs into.
	/// </summary>
	public override void Collide(PhysicalObject otherObject, int myChunk, int otherChunk) => On.BigSpider.Call_Collide(this, otherObject, myChunk, otherChunk, (s, o, m, c) => { });
	public void Jump(Vector2 dir, float soundVol) => mainBodyChunk.vel += dir * 10f;
}

public class Centipede : Creature
{
	public Centipede(AbstractCreature abstractCreature, World world) : base(abstractCreature, world, 1, 0.4f, 0.4f, 0.4f) { }
	// A lighter creature dies of the shock.
	public void Shock(PhysicalObject shockObj) => On.Centipede.Call_Shock(this, shockObj, (s, o) => { if (o is Creature c && c.TotalMass < s.TotalMass) c.Die(); });
}

public class Spider : Creature { public Spider(AbstractCreature abstractCreature, World world) : base(abstractCreature, world, 1, 0.1f) { } }
public class Fly : Creature { public Fly(AbstractCreature abstractCreature, World world) : base(abstractCreature, world, 1, 0.1f) { } }
public class Leech : Creature { public Leech(AbstractCreature abstractCreature, World world) : base(abstractCreature, world, 1, 0.05f) { } }
public class Cicada : Creature { public Cicada(AbstractCreature abstractCreature, World world) : base(abstractCreature, world, 2, 0.3f) { } }
public class JetFish : Creature { public JetFish(AbstractCreature abstractCreature, World world) : base(abstractCreature, world, 1, 0.5f) { } }
public class MirosBird : Creature { public MirosBird(AbstractCreature abstractCreature, World world) : base(abstractCreature, world, 2, 2f) { } }
