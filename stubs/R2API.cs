// Stand-in for R2API, the modding library: its attributes, static field reflection, asset bundles as
// resource providers through a hook on Resources.Load, and skins made from a SkinDefInfo.
using System;
using System.Collections.Generic;
using System.Reflection;
using MonoMod.RuntimeDetour;
using RoR2;
using UnityEngine;

namespace R2API.Utils
{
    [AttributeUsage(AttributeTargets.Class)]
    public class R2APISubmoduleDependency : Attribute
    {
        /// <summary>
        /// The named submodules are ignored here, while R2API loads the submodules a plugin lists
        /// in this attribute.
        /// </summary>
        public R2APISubmoduleDependency(params string[] submodules)
        {
        }
    }

    public static class Reflection
    {
        private const BindingFlags StaticField = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static T GetFieldValue<T>(Type type, string fieldName)
        {
            return (T)type.GetField(fieldName, StaticField).GetValue(null);
        }

        public static void SetFieldValue(Type type, string fieldName, object value)
        {
            type.GetField(fieldName, StaticField).SetValue(null, value);
        }
    }
}

namespace R2API
{
    public class AssetBundleResourcesProvider
    {
        internal readonly string modPrefix;
        internal readonly AssetBundle bundle;

        public AssetBundleResourcesProvider(string modPrefix, AssetBundle bundle)
        {
            this.modPrefix = modPrefix;
            this.bundle = bundle;
        }
    }

    public static class ResourcesAPI
    {
        private static readonly Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

        public static void AddProvider(AssetBundleResourcesProvider provider)
        {
            if (bundles.Count == 0)
            {
                new Hook(typeof(Resources).GetMethod("Load"), typeof(ResourcesAPI).GetMethod("ResourcesLoad", BindingFlags.NonPublic | BindingFlags.Static)).Apply();
            }
            bundles[provider.modPrefix] = provider.bundle;
        }

        // "@Prefix:path" is the asset at path in that prefix's bundle; any other path is left to the game
        private static UnityEngine.Object ResourcesLoad(Func<string, Type, UnityEngine.Object> orig, string path, Type type)
        {
            int colon = path.IndexOf(':');
            return colon > 0 && bundles.TryGetValue(path.Substring(0, colon), out AssetBundle bundle)
                ? bundle.LoadAsset(path.Substring(colon + 1), type)
                : orig(path, type);
        }
    }

    public static class LoadoutAPI
    {
        public class SkinDefInfo
        {
            public SkinDef[] BaseSkins;
            public Sprite Icon;
            public string NameToken;
            public string UnlockableName;
            public GameObject RootObject;
            public CharacterModel.RendererInfo[] RendererInfos;
            public SkinDef.MeshReplacement[] MeshReplacements;
            public SkinDef.GameObjectActivation[] GameObjectActivations;
            public SkinDef.ProjectileGhostReplacement[] ProjectileGhostReplacements;
            public SkinDef.MinionSkinReplacement[] MinionSkinReplacements;
            public string Name;
        }

        public static SkinDef CreateNewSkinDef(SkinDefInfo skin)
        {
            SkinDef skinDef = ScriptableObject.CreateInstance<SkinDef>();
            skinDef.baseSkins = skin.BaseSkins;
            skinDef.icon = skin.Icon;
            skinDef.nameToken = skin.NameToken;
            skinDef.unlockableDef = skin.UnlockableName == "" ? null : new UnlockableDef { name = skin.UnlockableName };
            skinDef.rootObject = skin.RootObject;
            skinDef.rendererInfos = skin.RendererInfos;
            skinDef.meshReplacements = skin.MeshReplacements;
            skinDef.gameObjectActivations = skin.GameObjectActivations;
            skinDef.projectileGhostReplacements = skin.ProjectileGhostReplacements;
            skinDef.minionSkinReplacements = skin.MinionSkinReplacements;
            skinDef.name = skin.Name;
            return skinDef;
        }

        // A square icon cut by its diagonals into four triangles of these colours
        public static Sprite CreateSkinIcon(Color top, Color right, Color bottom, Color left)
        {
            const int size = 128;
            Texture2D texture = new Texture2D(size, size);
            for (int x = 0; x < size; x++)
            {
                for (int y = 0; y < size; y++)
                {
                    // y grows upwards, as in Unity's textures
                    bool upperLeft = y >= x, upperRight = y >= size - 1 - x;
                    texture.SetPixel(x, y, upperLeft ? (upperRight ? top : left) : (upperRight ? right : bottom));
                }
            }
            return new Sprite { texture = texture };
        }
    }
}
