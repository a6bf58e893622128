using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RWCustom;
using UnityEngine;
using Random = UnityEngine.Random;
namespace TheParasite;

/// <summary>
/// POSSESSION HELPER
/// </summary>
static class Possession
{
    static public Player storyPlayer;
    static public LightSource lightSource;
    static public Creature controlledSpider;

    #region Safari Possession
    /// <summary>
    /// If a possessed creature dies, revive the player.
    /// </summary>
    /// <param name="orig">The original method.</param>
    /// <param name="self">The player that is dying.</param>
    public static void Player_Die(On.Player.orig_Die orig, Player self)
    {
        Plugin.ConsoleWrite($"Player start die of {self.killTag}");

        // With no kill tag, whoever holds the player in a dangerous grasp gets the credit. The
        // possession check below then has a killer to take over.
        if (self.killTag == null && self.dangerGrasp != null && self.dangerGrasp.grabber != null)
        {
            self.SetKillTag(self.dangerGrasp.grabber.abstractCreature);
        }

        // The dead flag is read before the original runs, so possession happens only on the call
        // that actually kills the player, not on repeat Die calls for a body that is already dead.
        bool dead = self.dead;
        orig.Invoke(self);
        if (!dead && self.dead && Plugin.PossessesOnDeath.TryGet(self, out bool possessesOnDeath) && possessesOnDeath)
        {
            if(self.killTag!=null) Plugin.ConsoleWrite($"Player die of {self.killTag}");
            // Only a living, realized, non-slugcat killer that nobody controls yet can be
            // possessed. A player killer, a slugcat-template killer or an already controlled one
            // falls through to the arena branch instead.
            if (self.killTag != null && self.killTag.realizedCreature != null && !self.killTag.realizedCreature.dead &&
                self.killTag.realizedCreature is not Player && self.killTag.realizedCreature.Template != StaticWorld.GetCreatureTemplate("Slugcat") &&
                !self.killTag.controlled)
            {
                Plugin.ConsoleWrite(
                    "OnDie killTag : " + (self.killTag.ToString())); //AbstractCreature (name)[(room),(x),(y)]]
                // Everything the killer holds is dropped, including the player's body, so the
                // newly controlled creature starts with free grasps.
                if (self.killTag.realizedCreature.grasps != null)
                {
                    foreach (Creature.Grasp item in self.killTag.realizedCreature.grasps)
                    {
                        if (item == null)
                        {
                            continue;
                        }

                        item.Release();
                    }
                }

                // The killer is mapped back to this player. Revive looks the body up through this
                // entry, and the input hook uses it to route the right player's controls. Add
                // throws if the killer is already a key.
                Plugin.controllingPlayer.Add(self.killTag, self);
                self.killTag.controlled = true;
                self.room.game.cameras[0].followAbstractCreature = self.killTag;
                if (self.killTag.realizedCreature != null && self.room != null)
                {
                    self.room.PlaySound(SoundID.Moon_Wake_Up_Swarmer_Ping, 0f, 1f, 1f);
                }

                if (self.room != null)
                {
                    self.room.AddObject(new Spark(self.killTag.realizedCreature.mainBodyChunk.pos, Custom.RNV() * 120f * Random.value, Color.white, null, 20, 50));
                    self.room.AddObject(new ShockWave(self.killTag.realizedCreature.mainBodyChunk.pos, 200f, 0.1f, 7, false));
                }

                // In story mode, a possession that never ends in a revive runs out after 120
                // seconds, when TimerEndGameOver is called with the controlled creature. Only one
                // timer is kept per killer.
                if (!Plugin.timers.ContainsKey(self.killTag))
                {
                    Plugin.timers.Add(
                        self.killTag,
                        new Timer(x => Plugin.TimerEndGameOver(self.killTag.realizedCreature), null,
                            Plugin.SecondsToMilliseconds(120), 0));
                }
            }
            else if (self.room.game.IsArenaSession && self.killTag != null && self.killTag.realizedCreature != null &&
                     (self.killTag.realizedCreature is Player || self.killTag.realizedCreature.Template ==
                      StaticWorld.GetCreatureTemplate("Slugcat") ||
                      self.killTag.controlled))
            {
                Plugin.ConsoleWrite("Proced");
                List<Creature> possessablePhysicalObjects = new List<Creature>();
                for (int i = 0; i < self.room.physicalObjects.Length; i++)
                {
                    for (int j = 0; j < self.room.physicalObjects[i].Count; j++)
                    {
                        Plugin.ConsoleWrite("Object [m]:" + (self.room.physicalObjects[i]));
                        Plugin.ConsoleWrite("Object [m][n]:" + (self.room.physicalObjects[i][j]));
                        if (self.room.physicalObjects[i][j] is Creature)
                        {
                            // Flies, players, slugcats, dead creatures and creatures already under
                            // control are never candidates.
                            bool isFly = self.room.physicalObjects[i][j] is Fly;
                            if (!(self.room.physicalObjects[i][j] as Creature).dead &&
                                !(self.room.physicalObjects[i][j] is Player) &&
                                (self.room.physicalObjects[i][j] as Creature).Template !=
                                StaticWorld.GetCreatureTemplate("Slugcat") &&
                                !(self.room.physicalObjects[i][j] as Creature).abstractCreature.controlled && !isFly)
                            {
                                possessablePhysicalObjects.Add(self.room.physicalObjects[i][j] as Creature);
                            }
                        }
                    }
                }

                Creature bestCreature = null;
                // The first candidate is the starting best. The loop then keeps whichever
                // candidate's first chunk is closest to the killer's first chunk. With no
                // candidates, nothing is possessed.
                if (possessablePhysicalObjects.Count > 0) bestCreature = possessablePhysicalObjects[0];

                if (bestCreature != null)
                {
                    foreach (var creature in possessablePhysicalObjects)
                    {
                        if (Custom.Dist(bestCreature.firstChunk.pos, self.killTag.realizedCreature.firstChunk.pos) >
                            Custom.Dist(creature.firstChunk.pos, self.killTag.realizedCreature.firstChunk.pos))
                        {
                            bestCreature = creature;
                        }
                    }

                    Plugin.ConsoleWrite("bestCreature : " + bestCreature);

                    AbstractCreature tag = bestCreature.abstractCreature;

                    Plugin.ConsoleWrite("tag : " + tag);
                    Plugin.controllingPlayer.Add(tag, self);
                    tag.controlled = true;
                    self.room.game.cameras[0].followAbstractCreature = tag;
                    self.room.PlaySound(SoundID.Moon_Wake_Up_Swarmer_Ping, 0f, 1f, 1f);
                }
            }
        }
    }

    /// <summary>
    /// Instantly kills the player by their attacker.
    /// </summary>
    /// <param name="orig">The original method.</param>
    /// <param name="self">The player that will be killed instantly.</param>
    public static void Player_Update(On.Player.orig_Update orig, Player self, bool eu)
    {
        orig.Invoke(self, eu);

        // When instant kill is on, any dangerous grasp kills the player at once, and the grabber
        // becomes the kill tag.
        if (self.dangerGrasp != null && self.dangerGrasp.grabber != null &&
            Plugin.InstantKill.TryGet(self, out bool instantKill) && instantKill)
        {
            self.Die();
            self.SetKillTag(self.dangerGrasp.grabber.abstractCreature);
        }

        if (Plugin.PossessesOnDeath.TryGet(self, out bool possessesOnDeath) && possessesOnDeath)
        {
            // Nothing happens until the player has a realized killer. After possession that killer
            // is the body being steered.
            if (self.killTag == null || (self.killTag != null && self.killTag.realizedCreature == null)) return;
            // A controlled creature with no input yet is seeded with this player's current input,
            // so it has a value to read on its first controlled frame.
            if (!self.killTag.realizedCreature.lastInputWithDiagonals.HasValue)
            {
                self.killTag.realizedCreature.lastInputWithDiagonals =
                    RWInput.PlayerInput(self.playerState.playerNumber, self.room.game.rainWorld);
            }

            if (!self.killTag.realizedCreature.inputWithDiagonals.HasValue)
            {
                self.killTag.realizedCreature.inputWithDiagonals =
                    RWInput.PlayerInput(self.playerState.playerNumber, self.room.game.rainWorld);
            }
        }
    }

    /// <summary>
    /// The new bite kill multiplayer. Only on Parasite
    /// </summary>
    /// <param name="orig">The original method.</param>
    /// <param name="self">The player.</param>
    /// <returns>100 on Parasite and nothing on all other player classes</returns>
    public static float Player_DeathByBiteMultiplier(On.Player.orig_DeathByBiteMultiplier orig, Player self)
    {
        // The bite multiplier becomes 100 only when instant kill is set and the class is Parasite.
        // In every other case the original value is kept.
        if (Plugin.InstantKill.TryGet(self, out bool instantKill) &&
            instantKill)
        {
            if (self.SlugCatClass == new SlugcatStats.Name("Parasite"))
            {
                Plugin.ConsoleWrite("insta kill");
                return 100f;
            }
        }

        return orig.Invoke(self);
    }

    /// <summary>
    /// If a controlled creature is given input, it will come from the player.
    /// </summary>
    /// <param name="orig">The input.</param>
    /// <param name="self">The creature that is being input.</param>
    /// <param name="playerIndex">The input of the player.</param>
    public static void Creature_SafariControlInputUpdate(On.Creature.orig_SafariControlInputUpdate orig, Creature self,
        int playerIndex)
    {
        // Input is remapped only with more than one player. Each controlled creature then reads
        // the controls of the player who possesses it rather than the index it was given. With a
        // single player, the given index is used unchanged.
        if (self.room.world.game.session.Players.Count > 1 &&
            Plugin.controllingPlayer.ContainsKey(self.abstractCreature))
        {
            playerIndex = Plugin.controllingPlayer[self.abstractCreature].playerState.playerNumber;
        }

        orig.Invoke(self, playerIndex);
    }

    /// <summary>
    /// Do violence to creatures and possess viable creatures killed
    /// </summary>
    /// <param name="orig">The original method.</param>
    /// <param name="self">The creature that is getting violence.</param>
    /// <param name="source">Source of damage</param>
    /// <param name="directionAndMomentum">Strength and direction of attack</param>
    /// <param name="hitChunk">Who got hit</param>
    /// <param name="hitAppendage">The appendage that got hit</param>
    /// <param name="type">Damage Type</param>
    /// <param name="damage">Base damage to be dealt</param>
    /// <param name="stunBonus">bonus stun given</param>
    public static void Creature_Violence(On.Creature.orig_Violence orig, Creature self, BodyChunk source,
                                         Vector2? directionAndMomentum, BodyChunk hitChunk, PhysicalObject.Appendage.Pos hitAppendage,
                                         Creature.DamageType type, float damage, float stunBonus)
    {
        Plugin.ConsoleWrite("Violence");
        Plugin.ConsoleWrite("Damage : " + damage.ToString());
        // Players without instant kill take ordinary violence and skip all the possession logic
        // below.
        if (self != null && self is Player && !(Plugin.InstantKill.TryGet(self as Player, out bool instantKill) && instantKill))
        {
            orig.Invoke(self, source, directionAndMomentum, hitChunk, hitAppendage, type, damage, stunBonus);
            return;
        }
        if (source != null && source.owner != null) Plugin.ConsoleWrite("Violence by " + source.owner);
        // Hits under 0.1 damage go through normally. A player still alive afterwards loses the
        // kill tag, so grazes don't name a killer.
        if (damage < 0.1)
        {
            orig.Invoke(self, source, directionAndMomentum, hitChunk, hitAppendage, type, damage, stunBonus);

            if (self is Player && !self.dead)
            {
                self.SetKillTag(null);
            }

            return;
        }

        // Damage from leeches, cicadas, jetfish and miros birds always goes through the original.
        // These never become the player's kill tag here.
        bool flyOrMirosBird = source != null && source.owner != null &&
                              (source.owner is Leech || source.owner is Cicada ||
                               source.owner is JetFish || source.owner is MirosBird);

        Plugin.ConsoleWrite("Creature Skip : " + (!flyOrMirosBird));
        bool hurt = false;
        // When another creature hits an instant-kill player, the original damage is skipped. The
        // attacker is only recorded as the kill tag, and Revive is asked to kill the player.
        if (self != null && self is Player && source != null && source.owner != null &&
            source.owner is Creature && !flyOrMirosBird)
        {
            self.SetKillTag(((source.owner as Creature).abstractCreature));
            hurt = true;
        }
        else
        {
            orig.Invoke(self, source, directionAndMomentum, hitChunk, hitAppendage, type, damage, stunBonus);
        }

        // A kill tag that isn't a realized player counts as removable. A player still alive here
        // loses it, unless the hit above marked it to be hurt: that player keeps the attacker as
        // kill tag, so Revive below kills it.
        bool removeKillTag = self.killTag != null &&
                             (self.killTag.realizedCreature == null ||
                              (self.killTag.realizedCreature != null && !(self.killTag.realizedCreature is Player))
                             );
        Plugin.ConsoleWrite("Remove killtag : " + removeKillTag);
        if (self is Player && !self.dead && removeKillTag && !hurt)
        {
            self.SetKillTag(null);
        }

        Revive(self, hurt);
    }

    /// <summary>
    /// Grab an unlikely grabb by using the grasp.
    /// </summary>
    /// <param name="orig">The original method.</param>
    /// <param name="self">The creature that is grabbing.</param>
    /// <param name="obj">The object that's being grabbed.</param>
    /// <param name="graspUsed">The grasp used (left hand or right hand)</param>
    /// <param name="chunkGrabbed">The body chunk grabbed.</param>
    /// <param name="shareability">How shareability the object being grabbed is.</param>
    /// <param name="dominance">The dominance of the object being grabbed.</param>
    /// <param name="overrideEquallyDominant">Can it override something that is equally dominant.</param>
    /// <param name="pacifying">Is the player pacifying the creature/</param>
    /// <returns></returns>
    public static bool Creature_Grab(On.Creature.orig_Grab orig, Creature self, PhysicalObject obj, int graspUsed,
        int chunkGrabbed, Creature.Grasp.Shareability shareability, float dominance, bool overrideEquallyDominant,
        bool pacifying)
    {
        // Players without instant kill grab normally, with no side effects.
        if (self is Player && !(Plugin.InstantKill.TryGet(self as Player, out bool instantKill) && instantKill))
        {
            return orig.Invoke(self, obj, graspUsed, chunkGrabbed, shareability, dominance, overrideEquallyDominant, pacifying);
        }

        bool grabbed = orig.Invoke(self, obj, graspUsed, chunkGrabbed, shareability, dominance, overrideEquallyDominant, pacifying);
        // A successful grab by a controlled creature that is not a centipede kills the grabbed
        // creature outright. The grabber becomes its kill tag, and Revive gets the chance to
        // return the possessing player.
        if (grabbed && self != null && self.room != null && self.abstractCreature != null && self.abstractCreature.controlled && !(self is Centipede))
        {
            if(self is Lizard) self.room.PlaySound(SoundID.Lizard_Jaws_Shut_Miss_Creature, self.mainBodyChunk);
            // The grabbed object may not be a creature. In that case there is no kill and the grab
            // result is simply returned.
            Creature grabbedCreature = (obj.abstractPhysicalObject as AbstractCreature)?.realizedCreature;
            if (grabbedCreature != null)
            {
                Plugin.ConsoleWrite("creature is player");
                grabbedCreature.SetKillTag(self.abstractCreature);
                grabbedCreature.Die();
                Plugin.ConsoleWrite("grabbed Creature : " + grabbedCreature);
                Revive(grabbedCreature, false);
            }
        }

        return grabbed;
    }

    /// <summary>
    /// Runs when a controlled creature dies.
    /// </summary>
    /// <param name="orig">The thing.</param>
    /// <param name="self">The creature.</param>
    public static void Creature_Die(On.Creature.orig_Die orig, Creature self)
    {
        orig.Invoke(self);
        // In story mode, the death of a controlled creature ends the run, because the possessing
        // player has no body to fall back on.
        if (self != null && self.abstractCreature != null && self.abstractCreature.controlled &&
            self.room.game.IsStorySession)
        {
            Plugin.ConsoleWrite("Game Over (The creature you controlled is dead)");
            self.dead = true;
            (Plugin.RainWorldInstance.processManager.currentMainLoop as RainWorldGame).GameOver(null);
        }
    }
    #endregion

    #region Light Source
    /// <summary>
    /// Keeps a light source on top of a creature controlled by the player
    /// </summary>
    /// <param name="orig"></param>
    /// <param name="self"></param>
    /// <param name="eu"></param>
    public static void Creature_Update(On.Creature.orig_Update orig, Creature self, bool eu)
    {
        orig.Invoke(self, eu);
        if (self.room == null) return;
        // Only controlled spiders and big spiders in story mode carry the light.
        if (self.abstractCreature.controlled && self.room.game.IsStorySession && (self is Spider or BigSpider))
        {
            Plugin.ConsoleWrite($"LightSource : {lightSource}, Controlled : {self.abstractCreature.controlled}");
            // The controlled spider is remembered. Its death is what removes the light further
            // down.
            controlledSpider = self;
            if (lightSource == null)
            {
                lightSource = new LightSource(self.firstChunk.pos, false, new Color(1f, 0.2f, 0f), self);
                lightSource.affectedByPaletteDarkness = 0.5f;
                self.room.AddObject(lightSource);
                // A new light is only placed this frame. Its position, radius and alpha are set
                // from the next update on.
                return;
            }


            lightSource.setPos = self.firstChunk.pos;
            lightSource.setRad = 1500;
            // The light shows only where the room's darkness at the spider exceeds 0.5. Elsewhere
            // it is fully transparent.
            lightSource.setAlpha = self.room?.Darkness(self.firstChunk.pos) > 0.5f ? 1f : 0f;
            lightSource.color = Color.gray / 2;
            // A light that is being deleted or was left in another room is destroyed. A fresh one
            // is made on the next update in the spider's current room.
            if (lightSource.slatedForDeletetion || lightSource.room != self.room)
            {
                lightSource.Destroy();
                lightSource = null;
            }
        }

        if (controlledSpider != null && controlledSpider.dead && lightSource != null)
        {
            lightSource.Destroy();
            lightSource = null;
        }
    }

    /// <summary>
    /// Keeps an error in the lizard AI update from breaking the game.
    /// </summary>
    /// <param name="orig"></param>
    /// <param name="self"></param>
    public static void LizardAI_Update(On.LizardAI.orig_Update orig, LizardAI self)
    {
        try
        {
            // Any exception from the lizard AI is logged and dropped, so that lizard skips the
            // rest of this AI tick.
            orig.Invoke(self);
        }
        catch
        {
            UnityEngine.Debug.LogError("[TheParasite] An error occured in the LizardAI Update function");
        }
    }

    #endregion

    /// <summary>
    /// Called when the game is over, should stop players from despawning while controlling a creature.
    /// </summary>
    /// <param name="orig">The original method.</param>
    /// <param name="self">The RainWorldGame that the game is being run by.</param>
    /// <param name="dependentOnGrasp"></param>
    public static void RainWorldGame_GameOver(On.RainWorldGame.orig_GameOver orig, RainWorldGame self,
        Creature.Grasp dependentOnGrasp)
    {
        // In arena, game over is never processed: the original isn't called and nothing is
        // cleared.
        if (self.IsArenaSession) return; // refuse to deathlink in arena mode
        Plugin.ConsoleWrite("Game over");
        Plugin.ConsoleWrite($"Kill tag: {self.Players[0].realizedCreature.killTag} | Possesses: {Plugin.PossessesOnDeath.TryGet(self.Players[0].realizedCreature as Player, out _)}");
        // If a possessing player's killer is still alive, game over is ignored, because the player
        // lives on in that body.
        if (self.Players[0].realizedCreature.killTag != null && !self.Players[0].realizedCreature.killTag.realizedCreature.dead && 
            Plugin.PossessesOnDeath.TryGet(self.Players[0].realizedCreature as Player, out var possesses) && possesses)
        {
            Plugin.ConsoleWrite("Creature death");
            
            return;
        }

        orig.Invoke(self, dependentOnGrasp);
        // After a real game over, all possession links, timers and the stored story player are
        // cleared together. This stops a leftover timer from firing into the next run.
        Plugin.controllingPlayer.Clear();
        Plugin.timers.ToList().ForEach(x => x.Value.Dispose());
        Plugin.timers.Clear();
        storyPlayer = null;
    }

    /// <summary>
    /// Revives the player into another body when they die.
    /// </summary>
    /// <param name="creature">The creature that is being killed.</param>
    /// <param name="needToKillCreature">Does the creature need to be killed instantly?</param>
    private static void Revive(Creature creature, bool needToKillCreature = false)
    {
        Plugin.ConsoleWrite("Creature killTag : " + creature.killTag);
        Plugin.ConsoleWrite("Creature dead? " + creature.dead);
        // Without a kill tag there is no possessed killer to leave, so nothing happens.
        if (creature.killTag == null) return; //Execute only if the creature has a killTag. Control can happen.
        if (creature is Player && !creature.dead && needToKillCreature)
        {
            creature.Die();
        }

        // A revive needs all of these: the killer is a body possessed by a player, that player has
        // possession on death, the victim is dead and is not that same player, and the killer is
        // still alive.
        if (Plugin.controllingPlayer.TryGetValue(creature.killTag, out var basePlayer) &&
            Plugin.PossessesOnDeath.TryGet(basePlayer, out var possesses) &&
            possesses &&
            creature.dead && basePlayer != null && basePlayer.abstractCreature.ID != creature.abstractCreature.ID && !creature.killTag.realizedCreature.dead
           ) //Execute only if a player is being controlled by another creature. Control can happen.
        {
            Plugin.ConsoleWrite($"{basePlayer.abstractCreature.ID}, {creature.abstractCreature.ID}"); //For debuging
            Plugin.ConsoleWrite("You can revive !");
            // Random.Range with ints excludes the maximum, so there are between 30 and 129 sparks.
            int count = Random.Range(30, 130); //The amount of sparks
            for (int i = 0; i < count; i++)
            {
                creature.room.AddObject(new Spark(creature.killTag.realizedCreature.firstChunk.pos,
                    Custom.RNV() * Mathf.Lerp(4f, 16f, Random.value),
                    creature.killTag.realizedCreature.ShortCutColor(), null, 900, 4000));
            }

            creature.room.PlaySound(SoundID.Daddy_Digestion_Init, 0f, 1f, 1f);
            // Control is released before the killer dies. Otherwise Creature_Die would see a
            // controlled creature and end a story run.
            creature.killTag.controlled = false;
            creature.killTag.realizedCreature.Die(); // Just to be sure that the creature is dead
            AbstractCreature abstractPlayer = new AbstractCreature(
                creature.room.world, StaticWorld.GetCreatureTemplate("Slugcat"),
                null, creature.killTag.pos, creature.room.game.GetNewID()); // Create the player body

            if (creature.room.game.IsArenaSession)
            {
                // In arena, the slugcat name is the Name entry whose index equals the player
                // number. In story, the new body is always Parasite.
                abstractPlayer.state = new PlayerState(abstractPlayer, basePlayer.playerState.playerNumber,
                    new SlugcatStats.Name(ExtEnum<SlugcatStats.Name>.values.GetEntry(basePlayer.playerState.playerNumber)),
                    false);
            }
            else
            {
                abstractPlayer.state = new PlayerState(abstractPlayer, basePlayer.playerState.playerNumber,
                    new SlugcatStats.Name("Parasite"),
                    false);
            }

            Player player = new Player(abstractPlayer, creature.room.world);
            Plugin.ConsoleWrite("Give back food : " + basePlayer.playerState.foodInStomach);
            // The new body starts with the food the player had when possessed. For example, 4 pips
            // in the stomach gives a body with 4 food.
            player.AddFood(basePlayer.playerState.foodInStomach);

            if (creature.room.game.IsArenaSession)
            {
                // The arena player slot is found by matching player number and is then replaced
                // with the new body.
                int index =
                    creature.room.game.GetArenaGameSession.Players.FindIndex(sessionPlayer =>
                        (sessionPlayer.realizedCreature as Player).playerState.playerNumber ==
                        basePlayer.playerState.playerNumber);
                creature.room.game.GetArenaGameSession.Players[index] = abstractPlayer;
                creature.room.abstractRoom.AddEntity(abstractPlayer);
                abstractPlayer.RealizeInRoom();
            }
            else
            {
                creature.room.abstractRoom.AddEntity(abstractPlayer);
                abstractPlayer.RealizeInRoom();
            }

            creature.room.game.cameras[0].followAbstractCreature = player.abstractCreature;

            // The game's player list points to the new body in place of the old one, if the old
            // one was listed.
            if (creature.room.game.Players != null &&
                creature.room.game.Players.Contains(basePlayer.abstractCreature))
            {
                creature.room.game.Players[creature.room.game.Players.IndexOf(basePlayer.abstractCreature)] =
                    player.abstractCreature;
            }

            // The possession entry and its game-over timer are removed, so the 120-second timeout
            // can no longer fire for this killer.
            Plugin.controllingPlayer.Remove(creature.killTag);

            storyPlayer = player;

            if (Plugin.timers.ContainsKey(creature.killTag) && Plugin.timers[creature.killTag] != null)
            {
                Plugin.timers[creature.killTag].Dispose();
                Plugin.timers.Remove(creature.killTag);
            }
        }

        Plugin.ConsoleWrite("basePlayer : " + basePlayer);
    }

    /// <summary>
    /// Make a controlled lizard bite like in safari mode.
    /// </summary>
    /// <param name="orig">The original method.</param>
    /// <param name="self">The lizard that is biting.</param>
    /// <param name="creature">The creature being bitten.</param>
    public static void Lizard_AttemptBite(On.Lizard.orig_AttemptBite orig, Lizard self, Creature creature)
    {
        // Only a conscious lizard under safari control with a free first grasp uses this bite.
        // Every other case runs the original.
        if (!self.safariControlled || (self.grasps != null && self.grasps[0] != null) || !self.Consious)
        {
            orig.Invoke(self, creature);
            return;
        }

        if (self.JawReadyForBite)
        {
            bool bitten = false;
            if (Random.value < self.lizardParams.biteChance && creature != null)
            {
                foreach (BodyChunk chunk in creature.bodyChunks)
                {
                    // Every lizard here is safari controlled, so this check always passes. The
                    // first chunk of the target is bitten whatever the distance.
                    if (Custom.DistLess(
                            self.mainBodyChunk.pos + Custom.DirVec(self.bodyChunks[1].pos, self.mainBodyChunk.pos) *
                            self.lizardParams.biteInFront, chunk.pos,
                            (ModManager.MMF ? Mathf.Max(8f, chunk.rad) : chunk.rad) + self.lizardParams.biteRadBonus) ||
                        self.safariControlled)
                    {
                        // While the tongue is out, the bite is abandoned. The tongue is retracted
                        // unless it is stuck in terrain.
                        if (self.tongue != null && self.tongue.Out)
                        {
                            if (self.tongue.state != LizardTongue.State.StuckInTerrain)
                            {
                                self.tongue.Retract();
                            }

                            return;
                        }

                        bitten = true;
                        self.Bite(chunk);
                        break;
                    }
                }
            }
            else if (creature == null)
            {
                // With no target, the jaws still snap on nothing.
                self.Bite(null);
            }

            // When the legs grip, a landed bite shakes the three body chunks in random directions.
            // A missed bite without the tongue out pulls the head toward the target and the body
            // back.
            if (self.LegsGripping > 0)
            {
                if (bitten)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        self.bodyChunks[i].vel += Custom.DegToVec(Random.value * 360f) * 7f;
                    }
                }
                else if (creature != null && (self.tongue == null || !self.tongue.Out))
                {
                    Vector2 direction = Custom.DirVec(self.mainBodyChunk.pos, creature.mainBodyChunk.pos);
                    self.mainBodyChunk.vel += direction * 3f * self.lizardParams.biteHomingSpeed;
                    self.bodyChunks[1].vel -= direction * self.lizardParams.biteHomingSpeed;
                    self.bodyChunks[2].vel -= direction * self.lizardParams.biteHomingSpeed;
                }
            }
        }
        else
        {
            // Jaws that aren't ready open further, by 0.2 per call, until a bite can happen.
            self.biteDelay = 0;
            self.JawOpen += 0.2f;
        }
    }

    /// <summary>
    /// Revive the spider if it it biten by a centipede and come back alive.
    /// </summary>
    /// <param name="orig"></param>
    /// <param name="self"></param>
    /// <param name="shockObj"></param>
    public static void Centipede_Shock(On.Centipede.orig_Shock orig, Centipede self, PhysicalObject shockObj)
    {
        // A lighter creature that is shocked credits this centipede as its killer, so Revive can
        // trace the death back to the controlled centipede.
        if (shockObj != null && shockObj is Creature && shockObj.TotalMass < self.TotalMass)
        {
            (shockObj as Creature).SetKillTag(self.abstractCreature);
        }

        orig.Invoke(self, shockObj);
        // Revive is tried after every shock from a controlled centipede that leaves the target
        // dead.
        if (shockObj != null && (shockObj as Creature).dead && self.abstractCreature.controlled)
        {
            //try to revive every shock if the attacker is under control
            Revive(shockObj as Creature);
        }
    }

    /// <summary>
    /// Make the BigSpider graap and bite like in safari mode.
    /// </summary>
    /// <param name="orig"></param>
    /// <param name="self"></param>
    /// <param name="otherObject"></param>
    /// <param name="myChunk"></param>
    /// <param name="otherChunk"></param>
    public static void BigSpider_Collide(On.BigSpider.orig_Collide orig, BigSpider self, PhysicalObject otherObject,
        int myChunk, int otherChunk)
    {
        orig.Invoke(self, otherObject, myChunk, otherChunk);

        if (otherObject is Creature)
        {
            bool otherIsConscious = (otherObject as Creature).Consious;
            bool grabbed = false;
            if (myChunk == 0 && self.grasps[0] == null)
            {
                if (self.safariControlled)
                {
                    // The flag is true when the spider's AI relationship to the target is Eats.
                    bool canEat = ((self.AI as ArtificialIntelligence).DynamicRelationship(
                        (otherObject as Creature).abstractCreature).type ==
                                   CreatureTemplate.Relationship.Type.Eats);
                    // The grab needs the pickup button and the target ahead of the spider, meaning
                    // a positive dot product between the spider's facing and the direction to the
                    // target.
                    if ((self.inputWithDiagonals != null && self.inputWithDiagonals.Value.pckp &&
                         Vector2.Dot(Custom.DirVec(self.bodyChunks[1].pos, self.mainBodyChunk.pos),
                             Custom.DirVec(self.mainBodyChunk.pos, otherObject.bodyChunks[otherChunk].pos)) > 0f) &&
                        canEat)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            self.room.AddObject(new WaterDrip(
                                Vector2.Lerp(self.mainBodyChunk.pos, otherObject.bodyChunks[otherChunk].pos,
                                    Random.value),
                                Custom.RNV() * Random.value * 14f, false));
                        }

                        // Inside this block the spider is always safari controlled, so a grab is
                        // always attempted and the mass-based chance is never rolled.
                        if (self.safariControlled ||
                            Random.value < Custom.LerpMap(otherObject.TotalMass, 0.84f,
                                self.spitter ? 5.5f : 3f, 0.5f, 0.15f, 0.12f) || !otherIsConscious)
                        {
                            if (self.Grab(otherObject, 0, otherChunk, Creature.Grasp.Shareability.CanNotShare, 0.5f,
                                    false,
                                    true))
                            {
                                grabbed = true;
                                self.room.PlaySound(SoundID.Big_Spider_Grab_Creature, self.mainBodyChunk);
                            }
                            else
                            {
                                self.room.PlaySound(SoundID.Big_Spider_Slash_Creature, self.mainBodyChunk);
                            }
                        }
                        else
                        {
                            self.room.PlaySound(SoundID.Big_Spider_Slash_Creature, self.mainBodyChunk);
                        }
                    }

                    Plugin.ConsoleWrite("Can't eat can eat : " + canEat);
                }
            }

            // The free-roam jump-off and bounce behaviour applies only to big spiders that aren't
            // controlled and didn't grab this frame.
            if (!grabbed && !self.safariControlled && (self.spitter || self.mandiblesCharged <= 0.8f || self.canBite <= 0) &&
                (self.spitter || self.jumpStamina > 0.15f) && self.grasps[0] == null && otherIsConscious &&
                (otherObject as Creature).Template.CreatureRelationship(self.Template).intensity > 0f &&
                (otherObject as Creature).TotalMass > self.TotalMass * 0.2f)
            {
                for (int i = 0; i < self.grabChunks.GetLength(0); i++)
                {
                    for (int j = 0; j < self.grabChunks.GetLength(1); j++)
                    {
                        // A target already held by one of the grab chunks is left alone.
                        if (self.grabChunks[i, j] != null && self.grabChunks[i, j].owner == otherObject)
                        {
                            return;
                        }
                    }
                }

                if (self.spitter)
                {
                    self.mainBodyChunk.vel += Custom.DirVec(otherObject.bodyChunks[otherChunk].pos, self.mainBodyChunk.pos) * 8f;
                    self.bodyChunks[1].vel += Custom.DirVec(otherObject.bodyChunks[otherChunk].pos, self.mainBodyChunk.pos) * 8f;
                    otherObject.bodyChunks[otherChunk].vel -= Vector2.ClampMagnitude(Custom.DirVec(
                                                                                         otherObject.bodyChunks[otherChunk].pos,
                                                                                         self.mainBodyChunk.pos) *
                                                                                     8f * self.TotalMass /
                                                                                     otherObject.bodyChunks[otherChunk]
                                                                                         .mass,
                        15f);
                    self.room.PlaySound(SoundID.Big_Spider_Jump, self.mainBodyChunk, false,
                        0.1f + 0.4f * self.bounceSoundVol, 1f);
                    self.bounceSoundVol = Mathf.Max(0f, self.bounceSoundVol - 0.2f);
                }
                else
                {
                    self.Jump(Custom.DirVec(otherObject.bodyChunks[otherChunk].pos,
                                  self.mainBodyChunk.pos + new Vector2(0f, 10f)), 0.1f + 0.4f * self.bounceSoundVol);
                    self.bounceSoundVol = Mathf.Max(0f, self.bounceSoundVol - 0.2f);
                    otherObject.bodyChunks[otherChunk].vel -= Vector2.ClampMagnitude(
                        Custom.DirVec(otherObject.bodyChunks[otherChunk].pos,
                            self.mainBodyChunk.pos + new Vector2(0f, 10f)) * 8f *
                        self.TotalMass / otherObject.bodyChunks[otherChunk].mass, 15f);
                    self.bodyChunks[0].pos.y += 20f;
                    self.bodyChunks[1].pos.y += 10f;
                    self.jumpStamina = Mathf.Max(0f, self.jumpStamina - 0.15f);
                }

                if ((otherObject as Creature).Consious &&
                    (otherObject as Creature).Template.CreatureRelationship(self.Template).type ==
                    CreatureTemplate.Relationship.Type.Eats)
                {
                    self.AI.stayAway = true;
                }
            }
        }
    }

    #region Im terrible at giving names to things
    /// <summary>
    /// Make all lizard spawn more mean in story mode. Keep in mind this won't change lizards you already have in your world if you're somewhere already or in the void sea or outside of the world.
    /// </summary>
    /// <param name="orig"></param>
    /// <param name="self"></param>
    /// <param name="abstractCreature"></param>
    /// <param name="world"></param>
    public static void Lizard_ctor(On.Lizard.orig_ctor orig, Lizard self, AbstractCreature abstractCreature, World world)
    {
        orig.Invoke(self, abstractCreature, world);
        if (Plugin.MeanLizards.TryGet(world.game, out var meanness))
        {
            // The evil value is raised to the configured meanness when it is lower. It is never
            // lowered. This runs in the constructor, so only newly realized lizards are affected.
            self.spawnDataEvil = Mathf.Max(self.spawnDataEvil, meanness);
        }
    }

    /// <summary>
    /// Counts the Parasite as a More Slugcats slugcat.
    /// </summary>
    /// <param name="orig"></param>
    /// <param name="i"></param>
    /// <returns></returns>
    public static bool SlugcatStats_IsSlugcatFromMSC(On.SlugcatStats.orig_IsSlugcatFromMSC orig, SlugcatStats.Name i)
    {
        // The Parasite name is always counted as a More Slugcats slugcat. Other names are left to
        // the original check.
        return i.value == "Parasite" || orig.Invoke(i);
    }
    #endregion
}
