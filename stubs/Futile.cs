// Stand-in for Futile, the game's sprite engine: atlases read from the mod folder, sprites that
// must name a loaded element, and containers whose child order is the draw order. Draws nothing.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class FNode
{
	public float x, y, scale = 1f, alpha = 1f;
	public bool isVisible = true;
	public FContainer container;
	public int depth => container == null ? -1 : container.children.IndexOf(this);
	public void MoveBehindOtherNode(FNode other)
	{
		container.children.Remove(this);
		container.children.Insert(other.depth, this);
	}
}

public class FContainer : FNode
{
	public readonly List<FNode> children = new();
	public void AddChild(FNode node)
	{
		node.container?.children.Remove(node);
		node.container = this;
		children.Add(node);
	}
}

public class FAtlasElement { public string name; }

public class FShader { public string name; }

public class FSprite : FNode
{
	public FAtlasElement element;
	public Color color = Color.white;
	public FShader shader;
	public FSprite(string elementName) => SetElementByName(elementName);
	public void SetElementByName(string elementName) => element = Futile.atlasManager.GetElementWithName(elementName);
}

public class FAtlasManager
{
	readonly Dictionary<string, FAtlasElement> elements = new();
	public readonly List<string> loadedAtlases = new();

	public FAtlasManager()
	{
		foreach (string name in PlayerGraphics.spriteElements) elements[name] = new FAtlasElement { name = name };
	}

	public void LoadAtlas(string atlasPath)
	{
		// Only the frame list in the .txt under the mod folder is read and no image is loaded,
		// where Futile also loads the atlas texture; a frame name loses a .png ending.
		JObject atlas = JObject.Parse(File.ReadAllText(Path.Combine(Host.ModFolder, atlasPath + ".txt")));
		foreach (JProperty frame in ((JObject)atlas["frames"]).Properties())
		{
			string name = frame.Name.EndsWith(".png") ? frame.Name.Substring(0, frame.Name.Length - 4) : frame.Name;
			elements[name] = new FAtlasElement { name = name };
		}
		loadedAtlases.Add(atlasPath);
	}

	public FAtlasElement GetElementWithName(string name) =>
		elements.TryGetValue(name, out var element) ? element : throw new ArgumentException($"Futile: no element named '{name}'");
}

public static class Futile
{
	public static FAtlasManager atlasManager = new();
}
