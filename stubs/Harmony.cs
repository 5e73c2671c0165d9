// Stand-in for HarmonyX's Harmony.CreateAndPatchAll (what BepInEx ships), handed on to Lib.Harmony's PatchAll.
using System.Reflection;

namespace HarmonyLib
{
    public static class HarmonyXExtensions
    {
        extension(Harmony)
        {
            public static Harmony CreateAndPatchAll(Assembly assembly, string harmonyInstanceId = null)
            {
                var harmony = new Harmony(harmonyInstanceId ?? assembly.GetName().Name);
                harmony.PatchAll(assembly);
                return harmony;
            }
        }
    }
}
