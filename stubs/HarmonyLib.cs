// Stand-in for two members of the loader's own Harmony build that Lib.Harmony lacks; both hand on
// to Lib.Harmony.
using System.Reflection;

namespace HarmonyLib;

public static class HarmonyExtensions
{
    extension(Harmony)
    {
        public static Harmony CreateAndPatchAll(Assembly assembly, string harmonyInstanceId)
        {
            var harmony = new Harmony(harmonyInstanceId);
            harmony.PatchAll(assembly);
            return harmony;
        }
    }

    extension(Harmony harmony)
    {
        /// <summary>
        /// Removes this instance's patches only, leaving other plugins' in place.
        /// </summary>
        public void UnpatchSelf() => harmony.UnpatchAll(harmony.Id);
    }
}
