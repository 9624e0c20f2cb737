// Stand-in for MMHOOK_RoR2, MonoMod's generated hooks of the game: the On.RoR2.SurvivorCatalog.Init event.
// RoR2.SurvivorCatalog.Init (RoR2.cs) runs through its subscribers.
using System.Collections.Generic;

namespace On.RoR2
{
    public static class SurvivorCatalog
    {
        public delegate void orig_Init();
        public delegate void hook_Init(orig_Init orig);

        internal static readonly List<hook_Init> initHooks = new List<hook_Init>();

        public static event hook_Init Init
        {
            add { initHooks.Add(value); }
            remove { initHooks.Remove(value); }
        }
    }
}
