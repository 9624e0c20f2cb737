// Stand-in for Risk of Rain 2, the game: its catalogs, skins and language, as far as the plugins and the
// host example use them. The game's content is the host's to hand in (example/).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MonoMod.RuntimeDetour;
using UnityEngine;

namespace RoR2
{
    public class SkinDef : ScriptableObject
    {
        public Sprite icon;
        public string nameToken;
        public GameObject rootObject;
        public SkinDef[] baseSkins;
        public UnlockableDef unlockableDef;
        public GameObjectActivation[] gameObjectActivations;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MeshReplacement[] meshReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;

        // The game's own work on a new skin is not rebuilt here; hooks on Awake still run
        private void Awake()
        {
            Hook.Chain<Action<SkinDef>>(typeof(SkinDef).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance), self => { })(this);
        }

        public struct MeshReplacement
        {
            public Renderer renderer;
            public Mesh mesh;
        }

        public struct GameObjectActivation
        {
        }

        public struct ProjectileGhostReplacement
        {
        }

        public struct MinionSkinReplacement
        {
        }
    }

    public class UnlockableDef : ScriptableObject
    {
    }

    public class CharacterModel
    {
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public UnityEngine.Rendering.ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
        }
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
    }

    public class ResourceAvailability
    {
        private bool available;
        private Action onAvailable;

        public void CallWhenAvailable(Action callback)
        {
            if (available)
            {
                callback();
            }
            else
            {
                onAvailable += callback;
            }
        }

        internal void MakeAvailable()
        {
            available = true;
            Action callbacks = onAvailable;
            onAvailable = null;
            callbacks?.Invoke();
        }
    }

    public static class BodyCatalog
    {
        private static GameObject[] bodyPrefabs = new GameObject[0];
        public static SkinDef[][] skins = new SkinDef[0][];
        public static ResourceAvailability availability = new ResourceAvailability();

        // The host hands in the bodies; each one's skins are those of its model's ModelSkinController
        public static void SetBodyPrefabs(GameObject[] prefabs)
        {
            bodyPrefabs = prefabs;
            skins = prefabs.Select(prefab => prefab.GetComponentInChildren<ModelSkinController>().skins).ToArray();
            availability.MakeAvailable();
        }

        public static GameObject FindBodyPrefab(string bodyName)
        {
            return Array.Find(bodyPrefabs, prefab => prefab.name == bodyName);
        }

        public static int FindBodyIndex(GameObject bodyPrefab)
        {
            return Array.IndexOf(bodyPrefabs, bodyPrefab);
        }
    }

    // The survivors the host registers, in this order
    public enum SurvivorIndex
    {
        Captain
    }

    public class SurvivorDef
    {
        public GameObject bodyPrefab;
    }

    public static class SurvivorCatalog
    {
        private static SurvivorDef[] registered = new SurvivorDef[0];
        private static SurvivorDef[] survivorDefs = new SurvivorDef[0];

        public static void SetSurvivorDefs(params SurvivorDef[] defs)
        {
            registered = defs;
        }

        // Makes the registered survivors the catalog, through the On.RoR2.SurvivorCatalog.Init subscribers
        public static void Init()
        {
            On.RoR2.SurvivorCatalog.orig_Init init = () => survivorDefs = registered;
            foreach (On.RoR2.SurvivorCatalog.hook_Init hook in On.RoR2.SurvivorCatalog.initHooks)
            {
                On.RoR2.SurvivorCatalog.orig_Init inner = init;
                init = () => hook(inner);
            }
            init();
        }

        public static SurvivorDef GetSurvivorDef(SurvivorIndex survivorIndex)
        {
            return (int)survivorIndex < survivorDefs.Length ? survivorDefs[(int)survivorIndex] : null;
        }
    }

    public class Language
    {
        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        public readonly string name;

        public Language(string name)
        {
            this.name = name;
        }

        // The game's language files are not here; hooks on LoadStrings still run
        public void LoadStrings()
        {
            Hook.Chain<Action<Language>>(typeof(Language).GetMethod("LoadStrings"), self => { })(this);
        }

        public void SetStringByToken(string token, string localizedString)
        {
            strings[token] = localizedString;
        }

        // As in the game, a token with no string shows as itself
        public string GetLocalizedStringByToken(string token)
        {
            return strings.TryGetValue(token, out string localizedString) ? localizedString : token;
        }
    }
}
