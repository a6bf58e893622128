/*
 * Draws a HUD marker, a pixel plus a soft glow, above each creature controlled by players 0 to 3.
 * On every Draw it rebuilds the list of controlled creatures from Plugin.controllingPlayer by
 * player number. It interpolates each creature's screen position and, in arena, colours the marker
 * by player. Markers are hidden when there is no creature, or when it is dead, in a den, in a
 * shortcut or out of a room.
 */
using HUD;
using System;
using System.Linq;
using UnityEngine;

namespace TheParasite;

internal class PluginHud : HudPart
{
    private FContainer fContainer;
    /// <summary>
    /// One gradient and one pixel per player slot; the array index is the player number.
    /// </summary>
    private FSprite[] gradients;

    private FSprite[] pixels;

    /// <summary>
    /// Screen-space positions, world position minus camera position, from the previous and current
    /// Draw.
    /// </summary>
    private Vector2[] lastBodyPositions;
    private Vector2[] bodyPositions;

    public PluginHud(HUD.HUD hud, FContainer fContainer)
		: base(hud)
	{
		this.fContainer = fContainer;
        gradients = new FSprite[4];
        pixels = new FSprite[4];
        bodyPositions = new Vector2[4];
        for (int i = 0; i < 4; i++)
        {
            bodyPositions[i] = new Vector2(0, 0);
            // The gradient is a white sprite with the FlatLight shader at low alpha, acting as a
            // glow; both sprites start hidden until Draw finds a creature.
            gradients[i] = new FSprite("Futile_White") { scale = 2f, shader = this.hud.rainWorld.Shaders["FlatLight"], alpha = 0.1f, isVisible = false };
            this.fContainer.AddChild(gradients[i]);

            pixels[i] = new FSprite("pixel") { scale = 5, isVisible = false };
            this.fContainer.AddChild(pixels[i]);
        }

        // lastBodyPositions is an array of its own, so Draw can interpolate from the last position
        // to the new one.
        lastBodyPositions = new Vector2[4];
	}

    public override void Draw(float timeStacker)
    {
        base.Draw(timeStacker);
        for (int i = 0; i < 4; i++)
        {
            Creature realizedCreature = GetRealizedCreature(i);
            FSprite pixel = pixels[i];
            FSprite gradient = gradients[i];
            if (pixel != null && gradient != null)
            {
                if (realizedCreature != null)
                {
                    if (GetCamera(realizedCreature) != null)
                    {
                        // Positions advance on each Draw, so the previous value is the one from
                        // the last drawn frame.
                        this.lastBodyPositions[i] = this.bodyPositions[i];
                        // For multi-chunk creatures the point lies a third of the way from chunk 0
                        // to chunk 1: chunks at (100,200) and (130,170) give (110,190), before
                        // subtracting the camera position.
                        this.bodyPositions[i] = (realizedCreature.bodyChunks.Length > 1 ? Vector2.Lerp(realizedCreature.bodyChunks[0].pos, realizedCreature.bodyChunks[1].pos, 1f / 3f) : realizedCreature.bodyChunks[0].pos) - GetCamera(realizedCreature).pos;
                        // Interpolated by timeStacker between the two frames, then raised 40
                        // pixels above the body.
                        Vector2 markerPos = Vector2.Lerp(this.lastBodyPositions[i], this.bodyPositions[i], timeStacker) + new Vector2(0.01f, 40f);
                        pixel.x = markerPos.x;
                        pixel.y = markerPos.y;
                        gradient.x = markerPos.x;
                        gradient.y = markerPos.y;
                        
                        if (realizedCreature.room.game.IsArenaSession)
                        {
                            // The controlling player's number selects the slugcat name at that
                            // index of the Name entries; that slugcat's default colour tints both
                            // sprites.
                            Color playerColor = PlayerGraphics.DefaultSlugcatColor(new SlugcatStats.Name(ExtEnum<SlugcatStats.Name>.values.GetEntry(Plugin.controllingPlayer[realizedCreature.abstractCreature].playerState.playerNumber)));
                            pixel.color = playerColor;
                            gradient.color = playerColor;
                        }
                    }
                    // Visibility is recomputed on each frame, even when no camera was found.
                    pixel.isVisible = IsCreatureVisible(realizedCreature.abstractCreature) && !realizedCreature.dead;
                    gradient.isVisible = IsCreatureVisible(realizedCreature.abstractCreature) && !realizedCreature.dead;
                }
                else
                {
                    pixel.isVisible = false;
                    gradient.isVisible = false;
                }
            }
        }
    }

    bool IsCreatureVisible(AbstractCreature abstractCreature)
    {
		return !abstractCreature.InDen && abstractCreature.realizedCreature != null && abstractCreature.realizedCreature.room != null && !abstractCreature.realizedCreature.inShortcut;
    }

    public static Creature GetRealizedCreature(int index)
    {
        // Returns null when nothing is controlled or no creature belongs to this player number;
        // the array is rebuilt for each call.
        if (Plugin.controllingPlayer.Count > 0)
        {
            if (GetControlledAbstractCreatures()?[index] != null)
                return GetControlledAbstractCreatures()[index]?.realizedCreature;
        }
        return null;
    }

    RoomCamera GetCamera(Creature realizedCreature)
    {
        if (realizedCreature.room == null)
            return null;
        // Always uses the first camera of the creature's game.
        return realizedCreature.room.world.game.cameras[0];
    }

    public static AbstractCreature[] GetControlledAbstractCreatures()
    {
        AbstractCreature[] abstractCreatures = new AbstractCreature[4];
        for (int i = 0; i < 4; i++)
        {
            // Find returns the first key whose player has number i, or null; with several
            // creatures for one player only the first is used, and numbers from 4 up are never
            // collected.
            abstractCreatures[i] = Plugin.controllingPlayer.Keys.ToList().Find(abstractCreature => Plugin.controllingPlayer[abstractCreature]?.playerState?.playerNumber == i);
        }
        return abstractCreatures;
    }
}
