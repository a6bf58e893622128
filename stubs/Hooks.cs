// Stand-in for HookGen's On.* events: for each method the mod hooks, orig_M, hook_M and the event M.
// The stand-in's own method calls Call_M with its body; the last handler added runs outermost and
// each handler's orig calls the next one in, down to the body.
using System;
using UnityEngine;

namespace On
{
	static class Hook
	{
		internal static O Chain<H, O>(H hooks, O body, Func<H, O, O> wrap) where H : Delegate
		{
			if (hooks != null) foreach (H hook in hooks.GetInvocationList()) body = wrap(hook, body);
			return body;
		}
	}

	public static class RainWorld
	{
		public delegate void orig_OnModsInit(global::RainWorld self);
		public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);
		public static event hook_OnModsInit OnModsInit;
		internal static void Call_OnModsInit(global::RainWorld self, orig_OnModsInit body) => Hook.Chain(OnModsInit, body, (h, o) => s => h(o, s))(self);
	}

	public static class RainWorldGame
	{
		public delegate void orig_GameOver(global::RainWorldGame self, global::Creature.Grasp dependentOnGrasp);
		public delegate void hook_GameOver(orig_GameOver orig, global::RainWorldGame self, global::Creature.Grasp dependentOnGrasp);
		public static event hook_GameOver GameOver;
		internal static void Call_GameOver(global::RainWorldGame self, global::Creature.Grasp grasp, orig_GameOver body) => Hook.Chain(GameOver, body, (h, o) => (s, g) => h(o, s, g))(self, grasp);
	}

	public static class Creature
	{
		public delegate void orig_Die(global::Creature self);
		public delegate void hook_Die(orig_Die orig, global::Creature self);
		public static event hook_Die Die;
		internal static void Call_Die(global::Creature self, orig_Die body) => Hook.Chain(Die, body, (h, o) => s => h(o, s))(self);

		public delegate void orig_Update(global::Creature self, bool eu);
		public delegate void hook_Update(orig_Update orig, global::Creature self, bool eu);
		public static event hook_Update Update;
		internal static void Call_Update(global::Creature self, bool eu, orig_Update body) => Hook.Chain(Update, body, (h, o) => (s, e) => h(o, s, e))(self, eu);

		public delegate void orig_SafariControlInputUpdate(global::Creature self, int playerIndex);
		public delegate void hook_SafariControlInputUpdate(orig_SafariControlInputUpdate orig, global::Creature self, int playerIndex);
		public static event hook_SafariControlInputUpdate SafariControlInputUpdate;
		internal static void Call_SafariControlInputUpdate(global::Creature self, int playerIndex, orig_SafariControlInputUpdate body) => Hook.Chain(SafariControlInputUpdate, body, (h, o) => (s, i) => h(o, s, i))(self, playerIndex);

		public delegate void orig_Violence(global::Creature self, global::BodyChunk source, Vector2? directionAndMomentum, global::BodyChunk hitChunk, global::PhysicalObject.Appendage.Pos hitAppendage, global::Creature.DamageType type, float damage, float stunBonus);
		public delegate void hook_Violence(orig_Violence orig, global::Creature self, global::BodyChunk source, Vector2? directionAndMomentum, global::BodyChunk hitChunk, global::PhysicalObject.Appendage.Pos hitAppendage, global::Creature.DamageType type, float damage, float stunBonus);
		public static event hook_Violence Violence;
		internal static void Call_Violence(global::Creature self, global::BodyChunk source, Vector2? direction, global::BodyChunk hitChunk, global::PhysicalObject.Appendage.Pos hitAppendage, global::Creature.DamageType type, float damage, float stunBonus, orig_Violence body) =>
			Hook.Chain(Violence, body, (h, o) => (s, a, b, c, d, e, f, g) => h(o, s, a, b, c, d, e, f, g))(self, source, direction, hitChunk, hitAppendage, type, damage, stunBonus);

		public delegate bool orig_Grab(global::Creature self, global::PhysicalObject obj, int graspUsed, int chunkGrabbed, global::Creature.Grasp.Shareability shareability, float dominance, bool overrideEquallyDominant, bool pacifying);
		public delegate bool hook_Grab(orig_Grab orig, global::Creature self, global::PhysicalObject obj, int graspUsed, int chunkGrabbed, global::Creature.Grasp.Shareability shareability, float dominance, bool overrideEquallyDominant, bool pacifying);
		public static event hook_Grab Grab;
		internal static bool Call_Grab(global::Creature self, global::PhysicalObject obj, int graspUsed, int chunkGrabbed, global::Creature.Grasp.Shareability shareability, float dominance, bool overrideEquallyDominant, bool pacifying, orig_Grab body) =>
			Hook.Chain(Grab, body, (h, o) => (s, a, b, c, d, e, f, g) => h(o, s, a, b, c, d, e, f, g))(self, obj, graspUsed, chunkGrabbed, shareability, dominance, overrideEquallyDominant, pacifying);
	}

	public static class Player
	{
		public delegate void orig_Die(global::Player self);
		public delegate void hook_Die(orig_Die orig, global::Player self);
		public static event hook_Die Die;
		internal static void Call_Die(global::Player self, orig_Die body) => Hook.Chain(Die, body, (h, o) => s => h(o, s))(self);

		public delegate float orig_DeathByBiteMultiplier(global::Player self);
		public delegate float hook_DeathByBiteMultiplier(orig_DeathByBiteMultiplier orig, global::Player self);
		public static event hook_DeathByBiteMultiplier DeathByBiteMultiplier;
		internal static float Call_DeathByBiteMultiplier(global::Player self, orig_DeathByBiteMultiplier body) => Hook.Chain(DeathByBiteMultiplier, body, (h, o) => s => h(o, s))(self);

		public delegate void orig_Update(global::Player self, bool eu);
		public delegate void hook_Update(orig_Update orig, global::Player self, bool eu);
		public static event hook_Update Update;
		internal static void Call_Update(global::Player self, bool eu, orig_Update body) => Hook.Chain(Update, body, (h, o) => (s, e) => h(o, s, e))(self, eu);

		public delegate void orig_ThrowObject(global::Player self, int grasp, bool eu);
		public delegate void hook_ThrowObject(orig_ThrowObject orig, global::Player self, int grasp, bool eu);
		public static event hook_ThrowObject ThrowObject;
		internal static void Call_ThrowObject(global::Player self, int grasp, bool eu, orig_ThrowObject body) => Hook.Chain(ThrowObject, body, (h, o) => (s, g, e) => h(o, s, g, e))(self, grasp, eu);
	}

	public static class PlayerGraphics
	{
		public delegate void orig_DrawSprites(global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, Vector2 camPos);
		public delegate void hook_DrawSprites(orig_DrawSprites orig, global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, Vector2 camPos);
		public static event hook_DrawSprites DrawSprites;
		internal static void Call_DrawSprites(global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, Vector2 camPos, orig_DrawSprites body) =>
			Hook.Chain(DrawSprites, body, (h, o) => (s, l, c, t, p) => h(o, s, l, c, t, p))(self, sLeaser, rCam, timeStacker, camPos);
	}

	public static class Lizard
	{
		public delegate void orig_AttemptBite(global::Lizard self, global::Creature creature);
		public delegate void hook_AttemptBite(orig_AttemptBite orig, global::Lizard self, global::Creature creature);
		public static event hook_AttemptBite AttemptBite;
		internal static void Call_AttemptBite(global::Lizard self, global::Creature creature, orig_AttemptBite body) => Hook.Chain(AttemptBite, body, (h, o) => (s, c) => h(o, s, c))(self, creature);

		public delegate void orig_ctor(global::Lizard self, global::AbstractCreature abstractCreature, global::World world);
		public delegate void hook_ctor(orig_ctor orig, global::Lizard self, global::AbstractCreature abstractCreature, global::World world);
		public static event hook_ctor ctor;
		internal static void Call_ctor(global::Lizard self, global::AbstractCreature abstractCreature, global::World world, orig_ctor body) => Hook.Chain(ctor, body, (h, o) => (s, a, w) => h(o, s, a, w))(self, abstractCreature, world);
	}

	public static class LizardAI
	{
		public delegate void orig_Update(global::LizardAI self);
		public delegate void hook_Update(orig_Update orig, global::LizardAI self);
		public static event hook_Update Update;
		internal static void Call_Update(global::LizardAI self, orig_Update body) => Hook.Chain(Update, body, (h, o) => s => h(o, s))(self);
	}

	public static class Centipede
	{
		public delegate void orig_Shock(global::Centipede self, global::PhysicalObject shockObj);
		public delegate void hook_Shock(orig_Shock orig, global::Centipede self, global::PhysicalObject shockObj);
		public static event hook_Shock Shock;
		internal static void Call_Shock(global::Centipede self, global::PhysicalObject shockObj, orig_Shock body) => Hook.Chain(Shock, body, (h, o) => (s, x) => h(o, s, x))(self, shockObj);
	}

	public static class BigSpider
	{
		public delegate void orig_Collide(global::BigSpider self, global::PhysicalObject otherObject, int myChunk, int otherChunk);
		public delegate void hook_Collide(orig_Collide orig, global::BigSpider self, global::PhysicalObject otherObject, int myChunk, int otherChunk);
		public static event hook_Collide Collide;
		internal static void Call_Collide(global::BigSpider self, global::PhysicalObject otherObject, int myChunk, int otherChunk, orig_Collide body) => Hook.Chain(Collide, body, (h, o) => (s, x, m, c) => h(o, s, x, m, c))(self, otherObject, myChunk, otherChunk);
	}

	public static class ArenaSitting
	{
		public delegate void orig_SessionStartReset(global::ArenaSitting self);
		public delegate void hook_SessionStartReset(orig_SessionStartReset orig, global::ArenaSitting self);
		public static event hook_SessionStartReset SessionStartReset;
		internal static void Call_SessionStartReset(global::ArenaSitting self, orig_SessionStartReset body) => Hook.Chain(SessionStartReset, body, (h, o) => s => h(o, s))(self);
	}

	public static class SlugcatStats
	{
		public delegate bool orig_IsSlugcatFromMSC(global::SlugcatStats.Name i);
		public delegate bool hook_IsSlugcatFromMSC(orig_IsSlugcatFromMSC orig, global::SlugcatStats.Name i);
		public static event hook_IsSlugcatFromMSC IsSlugcatFromMSC;
		internal static bool Call_IsSlugcatFromMSC(global::SlugcatStats.Name i, orig_IsSlugcatFromMSC body) => Hook.Chain(IsSlugcatFromMSC, body, (h, o) => n => h(o, n))(i);
	}

	public static class ShelterDoor
	{
		public delegate void orig_Close(global::ShelterDoor self);
		public delegate void hook_Close(orig_Close orig, global::ShelterDoor self);
		public static event hook_Close Close;
		internal static void Call_Close(global::ShelterDoor self, orig_Close body) => Hook.Chain(Close, body, (h, o) => s => h(o, s))(self);
	}
}

namespace On.HUD
{
	public static class HUD
	{
		public delegate void orig_InitSinglePlayerHud(global::HUD.HUD self, global::RoomCamera cam);
		public delegate void hook_InitSinglePlayerHud(orig_InitSinglePlayerHud orig, global::HUD.HUD self, global::RoomCamera cam);
		public static event hook_InitSinglePlayerHud InitSinglePlayerHud;
		internal static void Call_InitSinglePlayerHud(global::HUD.HUD self, global::RoomCamera cam, orig_InitSinglePlayerHud body) => Hook.Chain(InitSinglePlayerHud, body, (h, o) => (s, c) => h(o, s, c))(self, cam);

		public delegate void orig_InitMultiplayerHud(global::HUD.HUD self, global::ArenaGameSession session);
		public delegate void hook_InitMultiplayerHud(orig_InitMultiplayerHud orig, global::HUD.HUD self, global::ArenaGameSession session);
		public static event hook_InitMultiplayerHud InitMultiplayerHud;
		internal static void Call_InitMultiplayerHud(global::HUD.HUD self, global::ArenaGameSession session, orig_InitMultiplayerHud body) => Hook.Chain(InitMultiplayerHud, body, (h, o) => (s, a) => h(o, s, a))(self, session);

		public delegate void orig_Update(global::HUD.HUD self);
		public delegate void hook_Update(orig_Update orig, global::HUD.HUD self);
		public static event hook_Update Update;
		internal static void Call_Update(global::HUD.HUD self, orig_Update body) => Hook.Chain(Update, body, (h, o) => s => h(o, s))(self);
	}
}

namespace On.Menu
{
	public static class PauseMenu
	{
		public delegate void orig_Singal(global::Menu.PauseMenu self, global::Menu.MenuObject sender, string message);
		public delegate void hook_Singal(orig_Singal orig, global::Menu.PauseMenu self, global::Menu.MenuObject sender, string message);
		public static event hook_Singal Singal;
		internal static void Call_Singal(global::Menu.PauseMenu self, global::Menu.MenuObject sender, string message, orig_Singal body) => Hook.Chain(Singal, body, (h, o) => (s, x, m) => h(o, s, x, m))(self, sender, message);
	}

	public static class SlugcatSelectMenu
	{
		public delegate void orig_Singal(global::Menu.SlugcatSelectMenu self, global::Menu.MenuObject sender, string message);
		public delegate void hook_Singal(orig_Singal orig, global::Menu.SlugcatSelectMenu self, global::Menu.MenuObject sender, string message);
		public static event hook_Singal Singal;
		internal static void Call_Singal(global::Menu.SlugcatSelectMenu self, global::Menu.MenuObject sender, string message, orig_Singal body) => Hook.Chain(Singal, body, (h, o) => (s, x, m) => h(o, s, x, m))(self, sender, message);
	}

	public static class ControlMap
	{
		public delegate void orig_ctor(global::Menu.ControlMap self, global::Menu.Menu menu, global::Menu.MenuObject owner, Vector2 pos, global::Options.ControlSetup.Preset preset, bool showPickupInstructions);
		public delegate void hook_ctor(orig_ctor orig, global::Menu.ControlMap self, global::Menu.Menu menu, global::Menu.MenuObject owner, Vector2 pos, global::Options.ControlSetup.Preset preset, bool showPickupInstructions);
		public static event hook_ctor ctor;
		internal static void Call_ctor(global::Menu.ControlMap self, global::Menu.Menu menu, global::Menu.MenuObject owner, Vector2 pos, global::Options.ControlSetup.Preset preset, bool showPickupInstructions, orig_ctor body) =>
			Hook.Chain(ctor, body, (h, o) => (s, m, w, p, r, x) => h(o, s, m, w, p, r, x))(self, menu, owner, pos, preset, showPickupInstructions);
	}
}
