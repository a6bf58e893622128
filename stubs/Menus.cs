// Stand-in for Rain World's HUD and menus: the HUD with its parts, the pause and select menus with
// their signals, and the control map with its vanilla labels.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HUD
{
	public interface IOwnAHUD { }

	public class HUD
	{
		public FContainer[] fContainers;
		public RainWorld rainWorld;
		public IOwnAHUD owner;
		public List<HudPart> parts = new();
		public HUD(FContainer[] fContainers, RainWorld rainWorld, IOwnAHUD owner) { this.fContainers = fContainers; this.rainWorld = rainWorld; this.owner = owner; }
		public void InitSinglePlayerHud(RoomCamera cam) => On.HUD.HUD.Call_InitSinglePlayerHud(this, cam, (s, c) => { });
		public void InitMultiplayerHud(ArenaGameSession session) => On.HUD.HUD.Call_InitMultiplayerHud(this, session, (s, a) => { });
		public void AddPart(HudPart part) => parts.Add(part);
		public void Update() => On.HUD.HUD.Call_Update(this, s => s.parts.ForEach(p => p.Update()));
		public void Draw(float timeStacker) => parts.ForEach(p => p.Draw(timeStacker));
	}

	public class HudPart
	{
		public HUD hud;
		public HudPart(HUD hud) => this.hud = hud;
		public virtual void Update() { }
		public virtual void Draw(float timeStacker) { }
	}
}

namespace Menu
{
	public class MenuObject
	{
		public Menu menu;
		public MenuObject owner;
		public MenuObject(Menu menu, MenuObject owner) { this.menu = menu; this.owner = owner; }
	}

	public class MenuLabel : MenuObject
	{
		public string text;
		public MenuLabel(Menu menu, MenuObject owner, string text) : base(menu, owner) => this.text = text;
	}

	public class Menu
	{
		public virtual void Singal(MenuObject sender, string message) { }
	}

	public class SlugcatSelectMenu : Menu
	{
		public override void Singal(MenuObject sender, string message) => On.Menu.SlugcatSelectMenu.Call_Singal(this, sender, message, (s, x, m) => { });
	}

	// Opening the pause menu builds its control map.
	public class PauseMenu : Menu
	{
		public ControlMap controlMap;
		/// <summary>
		/// Takes no arguments here, unlike the game's PauseMenu, which is given its process manager
		/// and game; only the control map is built, with a fixed keyboard preset.
		/// </summary>
		public PauseMenu() => controlMap = new ControlMap(this, null, new Vector2(0f, 0f), Options.ControlSetup.Preset.KeyboardSinglePlayer, true);
		public override void Singal(MenuObject sender, string message) => On.Menu.PauseMenu.Call_Singal(this, sender, message, (s, x, m) => { });
	}

	public class ControlMap : MenuObject
	{
		static readonly string[] vanillaLabels = { "Move", "Map", "Pause", "Pick up / Eat", "Jump", "Throw" };
		public MenuLabel[] controlLabels;
		public ControlMap(Menu menu, MenuObject owner, Vector2 pos, Options.ControlSetup.Preset preset, bool showPickupInstructions) : base(menu, owner) =>
			On.Menu.ControlMap.Call_ctor(this, menu, owner, pos, preset, showPickupInstructions, (s, m, o, p, r, x) => s.controlLabels = vanillaLabels.Select(t => new MenuLabel(m, s, t)).ToArray());
		public string TranslateSafariAction(string action) => action;
		public string ParseLineBreaks(string text) => text.Replace("<LINE>", "\n");
	}
}

public class Options
{
	public class ControlSetup { public enum Preset { KeyboardSinglePlayer } }
}
