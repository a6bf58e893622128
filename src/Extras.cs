/*
 * Wraps a resource loader in a RainWorld.OnModsInit hook that calls the original first, then runs
 * the loader only on the first call, logging any exception to Unity's console.
 */
using System;

internal static class Extras 
{
    private static bool _initialized = false;
    public static On.RainWorld.hook_OnModsInit WrapInit(Action<RainWorld> loadResources)
    {
        return (orig, self) =>
        {
            orig(self);
            try
            {
                if (!_initialized)
                {
                    _initialized = true;
                    loadResources(self);
                }
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
            }
        };
    }
}
