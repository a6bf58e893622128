// Stand-in for SlugBase: reads every slugbase/*.json of the mod folder, registers each character's
// id as a slugcat name, and serves the values of its features.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace SlugBase
{
	public static class Characters
	{
		static readonly Dictionary<string, JObject> features = new();

		public static void Load(string modFolder)
		{
			foreach (string file in Directory.GetFiles(Path.Combine(modFolder, "slugbase"), "*.json"))
			{
				JObject character = JObject.Parse(File.ReadAllText(file));
				string id = (string)character["id"];
				features[id] = character["features"] as JObject ?? new JObject();
				new SlugcatStats.Name(id, true);
			}
		}

		internal static bool TryGet<T>(SlugcatStats.Name character, string feature, out T value)
		{
			value = default;
			if (character is null || !features.TryGetValue(character.value, out JObject values) || values[feature] == null) return false;
			value = values[feature].ToObject<T>();
			return true;
		}
	}
}

namespace SlugBase.Features
{
	public class PlayerFeature<T>
	{
		readonly string id;
		public PlayerFeature(string id) => this.id = id;
		public bool TryGet(Player player, out T value) => Characters.TryGet(player?.SlugCatClass, id, out value);
	}

	public class GameFeature<T>
	{
		readonly string id;
		public GameFeature(string id) => this.id = id;
		public bool TryGet(RainWorldGame game, out T value) => Characters.TryGet((game?.session as StoryGameSession)?.saveStateNumber, id, out value);
	}

	public static class FeatureTypes
	{
		public static PlayerFeature<bool> PlayerBool(string id) => new(id);
		public static GameFeature<float> GameFloat(string id) => new(id);
	}
}
