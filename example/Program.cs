// Plays the host's part for the plugins: BepInEx loading them, then the game starting its catalogs and
// language; prints the Captain's skins. The one optional argument is the game's language ("en").
using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using RoR2;
using UnityEngine;

// The language name is the first argument, or "en" when none is given.
Language language = Host.Start(args.Length > 0 ? args[0] : "en");
// CaptainBody must be in the body catalog; otherwise its index is -1 and the skins lookup throws.
foreach (SkinDef skin in BodyCatalog.skins[BodyCatalog.FindBodyIndex(BodyCatalog.FindBodyPrefab("CaptainBody"))])
{
    Console.WriteLine(Host.Describe(skin, language));
}

public static class Host
{
    public static Language Start(string languageName)
    {
        // BepInEx: each plugin class of the mod's assembly goes on a GameObject, which runs its Awake
        foreach (Type type in Assembly.Load("FemCaptain").GetTypes())
        {
            BepInPlugin plugin = type.GetCustomAttribute<BepInPlugin>();
            // Both are needed: the BaseUnityPlugin constructor reads the attribute, and
            // AddComponent takes only components.
            if (plugin != null && type.IsSubclassOf(typeof(BaseUnityPlugin)))
            {
                Console.WriteLine($"Loading {plugin.Name} {plugin.Version}");
                // Awake runs inside AddComponent, so every plugin has hooked in before the
                // catalogs and language below are filled.
                new GameObject(plugin.Name).AddComponent(type);
            }
        }

        // The game: the Captain's body and survivor go into the catalogs, then the language loads
        GameObject body = BuildCaptainBody();
        // This runs the callbacks waiting on the body catalog, so the model's skins must already
        // be set.
        BodyCatalog.SetBodyPrefabs([body]);
        SurvivorCatalog.SetSurvivorDefs(new SurvivorDef { bodyPrefab = body });
        // Init copies what SetSurvivorDefs registered, so it must come after it.
        SurvivorCatalog.Init();
        Language language = new Language(languageName);
        language.LoadStrings();
        return language;
    }

    // The renderers in the order the plugins' comments give; the second is the one their skins hide
    private static GameObject BuildCaptainBody()
    {
        GameObject body = new GameObject("CaptainBody"), model = new GameObject("mdlCaptain");
        model.transform.SetParent(body.transform);
        body.AddComponent<ModelLocator>().modelTransform = model.transform;
        foreach (string part in new[] { "Captain", "CaptainHidden", "CaptainChestArmor", "CaptainCoat", "CaptainGunArm", "CaptainHead", "CaptainUndercoat" })
        {
            GameObject child = new GameObject(part);
            child.transform.SetParent(model.transform);
            child.AddComponent<Renderer>();
        }
        model.AddComponent<ModelSkinController>().skins = [CaptainSkin("skinCaptainDefault", model), CaptainSkin("skinCaptainAlt", model)];
        return body;
    }

    private static SkinDef CaptainSkin(string name, GameObject model)
    {
        SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
        skin.name = name;
        // For example "skinCaptainDefault" gives the token "SKINCAPTAINDEFAULT_NAME", which shows
        // as itself while no string is set for it.
        skin.nameToken = name.ToUpperInvariant() + "_NAME";
        skin.rootObject = model;
        skin.baseSkins = [];
        skin.rendererInfos = [];
        skin.meshReplacements = [];
        return skin;
    }

    public static string Describe(SkinDef skin, Language language)
    {
        string baseSkin = skin.baseSkins.Length > 0 ? " over " + skin.baseSkins[0].name : "";
        // A bundle's blank sprite has no texture and shows by name; a drawn icon shows its four
        // colours.
        string icon = skin.icon == null ? "none" : skin.icon.texture == null ? skin.icon.name : string.Join(", ", IconColours(skin.icon));
        string text = $"{skin.name} \"{language.GetLocalizedStringByToken(skin.nameToken)}\"{baseSkin}, icon {icon}";
        foreach (Renderer renderer in skin.rootObject.GetComponentsInChildren<Renderer>(true))
        {
            // A replacement with no mesh shows as "hidden"; no replacement at all shows as "own".
            string mesh = skin.meshReplacements.Where(m => m.renderer == renderer).Select(m => m.mesh?.name ?? "hidden").FirstOrDefault() ?? "own";
            string material = skin.rendererInfos.Where(i => i.renderer == renderer).Select(i => i.defaultMaterial?.name ?? "none").FirstOrDefault() ?? "own";
            text += $"\n  {renderer.name}: mesh {mesh}, material {material}";
        }
        return text;
    }

    // The colours of a drawn icon's top, right, bottom and left triangles
    public static Color[] IconColours(Sprite icon)
    {
        Texture2D texture = icon.texture;
        int width = texture.width, height = texture.height;
        // The midpoints of the edges: for 128 pixels, (64, 127), (127, 64), (64, 0) and (0, 64).
        return [texture.GetPixel(width / 2, height - 1), texture.GetPixel(width - 1, height / 2), texture.GetPixel(width / 2, 0), texture.GetPixel(0, height / 2)];
    }
}
