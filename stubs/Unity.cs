// Stand-in for Unity (UnityEngine): the vector, colour, maths, random, log and object members the
// mod calls, over plain .NET.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public record struct Vector2(float x, float y)
	{
		public float magnitude => (float)Math.Sqrt(x * x + y * y);
		public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
		public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
		public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp01(t);
		public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
		public static Vector2 ClampMagnitude(Vector2 v, float max) => v.magnitude > max ? v * (max / v.magnitude) : v;
		public override string ToString() => $"({x:F1}, {y:F1})";
	}

	public record struct Color(float r, float g, float b, float a)
	{
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }
		public static Color red => new(1f, 0f, 0f);
		public static Color green => new(0f, 1f, 0f);
		public static Color white => new(1f, 1f, 1f);
		public static Color gray => new(0.5f, 0.5f, 0.5f);
		public static Color operator /(Color c, float d) => new(c.r / d, c.g / d, c.b / d, c.a / d);
		public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
	}

	public static class ColorUtility
	{
		public static bool TryParseHtmlString(string html, out Color color)
		{
			color = default;
			// Only the seven-character #RRGGBB form parses here. Unity also takes #RGB, #RGBA,
			// #RRGGBBAA and colour names, which return false here.
			if (html == null || html.Length != 7 || html[0] != '#' || !int.TryParse(html.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out int rgb)) return false;
			color = new Color((rgb >> 16) / 255f, (rgb >> 8 & 255) / 255f, (rgb & 255) / 255f);
			return true;
		}
	}

	public static class Mathf
	{
		public static float Min(float a, float b) => Math.Min(a, b);
		public static float Max(float a, float b) => Math.Max(a, b);
		public static float Clamp01(float v) => Math.Max(0f, Math.Min(1f, v));
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
	}

	public static class Random
	{
		static readonly System.Random random = new();
		public static float value => (float)random.NextDouble();
		public static int Range(int min, int max) => random.Next(min, max);
	}

	public static class Debug
	{
		public static void LogError(object message) => Console.Error.WriteLine(message);
		public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
	}

	public class Object
	{
		static readonly List<Object> live = new();
		protected void Register() => live.Add(this);
		/// <summary>
		/// Nothing is ever removed from live, so this gives the earliest T built; Unity finds only
		/// active loaded objects.
		/// </summary>
		public static T FindObjectOfType<T>() where T : Object => live.OfType<T>().FirstOrDefault();
	}

	public class MonoBehaviour : Object
	{
		public MonoBehaviour() => Register();
	}
}
