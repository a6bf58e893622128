// Stand-in for BepInEx: the plug-in attribute and base class. Host.LoadPlugin does the loading.
using System;

namespace BepInEx
{
	[AttributeUsage(AttributeTargets.Class)]
	public class BepInPlugin : Attribute
	{
		public string GUID, Name, Version;
		public BepInPlugin(string guid, string name, string version) { GUID = guid; Name = name; Version = version; }
	}

	public class BaseUnityPlugin : UnityEngine.MonoBehaviour { }
}
