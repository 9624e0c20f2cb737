using BepInEx;
using EnigmaticThunder.Util;
using R2API.Utils;
using MonoMod.RuntimeDetour;
using RoR2;
using System;
using System.Reflection;
using UnityEngine;
using static RoR2.SkinDef;

namespace FemCaptain
{
    /// <summary>
    /// BepInPlugin needs compile-time constants, hence the const fields below.
    /// </summary>
    [BepInPlugin(guid, name, version)]

    public class FemCaptainPlugin : BaseUnityPlugin
    {
        //Plugin Info
        public const string guid = "com.alriVia.FemCaptain";
        public const string name = "Fem Captain";
        public const string version = "1.0.3";

        //AssetBundle References
        private static AssetBundle assetBundle;
        
        //Instance Logger/Plugin Reference
        internal static FemCaptainPlugin Instance { get; private set; }
        /// <summary>
        /// This is static so the static hook and catalog callbacks can log.
        /// </summary>
        internal static BepInEx.Logging.ManualLogSource InstanceLogger { get; private set; }

        private void Awake()
        {
            //Instance Logger/Plugin Reference
            Instance = this;
            InstanceLogger = Logger;

            //Loads Resource Assets
            using (var resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("FemCaptain.alriviafemcaptain"))
            {
                // The bundle is kept in a static field because the skin builders load meshes and
                // icons from it later.
                assetBundle = AssetBundle.LoadFromStream(resourceStream);
            }

            // This is deferred until the body catalog is ready, since skin registration looks up
            // CaptainBody through it.
            BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);

            // Both methods are found by name through reflection, so a renamed method gives null
            // here. This hook is never undone.
            Hook languageHook = new Hook(typeof(RoR2.Language).GetMethod("LoadStrings"), typeof(FemCaptainPlugin).GetMethod("LanguageLoadStrings", BindingFlags.NonPublic | BindingFlags.Static));
            languageHook.Apply();

            ReplaceShaders();
        }

        private static void ReplaceShaders()
        {
        }

        //ReplaceShaders Helper Method
        private static Material LoadMaterialWithReplacedShader(string materialPath, string shaderName)
        {
            var material = assetBundle.LoadAsset<Material>(materialPath);
            // Shader.Find returns null for an unknown name.
            material.shader = Shader.Find(shaderName);
            return material;
        }

        private static void LanguageLoadStrings(Action<RoR2.Language> orig, RoR2.Language self)
        {
            // The game loads its own strings first, so the tokens set below are written after
            // them.
            orig(self);

            // Both branches set the same English names, so every language shows them. The tokens
            // must match the nameToken values on the skin definitions.
            switch (self.name.ToLower())
            {
                case "en": //"English"
                    self.SetStringByToken("ALRIVIA_SKIN_FEMCAPTAINSKINDEFINITION_NAME", "Fleet Captain");
                    self.SetStringByToken("ALRIVIA_SKIN_FEMCAPTAINMONSOONSKINDEFINITION_NAME", "Grand Admiral");
                    break;
                default:
                    self.SetStringByToken("ALRIVIA_SKIN_FEMCAPTAINSKINDEFINITION_NAME", "Fleet Captain");
                    self.SetStringByToken("ALRIVIA_SKIN_FEMCAPTAINMONSOONSKINDEFINITION_NAME", "Grand Admiral");
                    break;
            }
        }

        //This method replaces the original SkinDef Awake Method
        //Reason for doing this is to allow for me to register any Child Skins I want to my Character (Captain), without conflicting with the already existing Skins
        private static void Nothing(Action<RoR2.SkinDef> orig, RoR2.SkinDef self)
        {
        }

        //Swipe our Awake Method Hook, add the SkinDefs to a Body (Captain), and restore the Hook.
        private static void BodyCatalogInit()
        {
            // Every SkinDef created while this hook is applied gets an empty Awake. The two skins
            // below are therefore built without SkinDef.Awake running on them.
            Hook skinDefAwakeHook = new Hook(typeof(RoR2.SkinDef).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance), typeof(FemCaptainPlugin).GetMethod("Nothing", BindingFlags.NonPublic | BindingFlags.Static));
            skinDefAwakeHook.Apply();
            {
                AddCaptainBodyFemCaptainSkinDefinitionSkin();
                AddCaptainBodyFemCaptainMonsoonSkinDefinitionSkin();

                //Reverts RoR2.SkinDef
            }
            // This is reached even when a skin fails, because each Add method catches its own
            // exceptions. Only after this do other SkinDefs run their normal Awake again.
            skinDefAwakeHook.Undo();
        }

        //Fem Captain Skin's Skin Registration
        //Invoked on BodyCatalogInit
        private static void AddCaptainBodyFemCaptainSkinDefinitionSkin()
        {
            string bodyName = "CaptainBody";
            string skinName = "FemCaptainSkinDefinition";

            try
            {
                // This returns null for an unknown name. The resulting exception is caught below,
                // so a failed skin is only logged.
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                GameObject model = modelLocator.modelTransform.gameObject;
                ModelSkinController controller = model.GetComponent<ModelSkinController>();
                // Passing true includes inactive renderers. The replacements below index this
                // array 0 to 6 by child order, so fewer than seven renderers throws and the skin
                // is not added.
                Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);

                SkinDef skinDef = ScriptableObject.CreateInstance<SkinDef>();
                skinDef.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\FemCaptain\\Icons\\FemCaptainSkinDefinitionIcon.png");
                skinDef.name = skinName;
                skinDef.nameToken = "ALRIVIA_SKIN_FEMCAPTAINSKINDEFINITION_NAME";
                skinDef.rootObject = model;

                // This layers the skin on top of the first existing skin. An empty skins array
                // throws here, and the catch below skips this skin.
                skinDef.baseSkins = new SkinDef[]
                { 
                    controller.skins[0] //Default Skin
                };

                // With no unlockable, the skin needs no unlock.
                skinDef.unlockableDef = null;
                //This is for activating some gameobjects, setting materials, hide som objects, there are bugs for this however
                skinDef.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                skinDef.rendererInfos = Array.Empty<CharacterModel.RendererInfo>();

                //The undercoat was not replaced, setting it to null for now
                skinDef.meshReplacements = new MeshReplacement[]
                {
                    //Captain
                    new MeshReplacement { mesh = assetBundle.LoadAsset<Mesh>("Assets/captain/Captain.mesh"), renderer = renderers[0] },
                    new MeshReplacement { mesh = null, renderer = renderers[1] },
                    //CaptainChestArmor
                    new MeshReplacement { mesh = assetBundle.LoadAsset<Mesh>("Assets/captain/CaptainChestArmor.mesh"), renderer = renderers[2] },
                    //CaptainCoat
                    new MeshReplacement { mesh = assetBundle.LoadAsset<Mesh>("Assets/captain/CaptainCoat.mesh"), renderer = renderers[3] },
                    //CaptainGunArm
                    new MeshReplacement { mesh = assetBundle.LoadAsset<Mesh>("Assets/captain/CaptainGunArm.mesh"), renderer = renderers[4] },
                    //CaptainHead
                    new MeshReplacement { mesh = assetBundle.LoadAsset<Mesh>("Assets/captain/CaptainHead.mesh"), renderer = renderers[5] },
                    //CaptainUndercoat
                    new MeshReplacement { mesh = assetBundle.LoadAsset<Mesh>("Assets/captain/CaptainUndercoat.mesh"), renderer = renderers[6] }
                };

                //Does nothing
                skinDef.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                //Does nothing
                skinDef.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();

                //Skin Registration
                Array.Resize(ref controller.skins, controller.skins.Length + 1);
                // Array.Resize allocates a new array, so the catalog entry must be pointed at it
                // or BodyCatalog keeps the old, shorter list.
                controller.skins[controller.skins.Length - 1] = skinDef;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = controller.skins;

            }
            catch (Exception e)
            {
                // Each skin method catches on its own, so one failing does not stop the other or
                // the hook restore.
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogError(e);
            }
        }

        //Populates the stats of the SkinDef
        private static void AddCaptainBodyFemCaptainMonsoonSkinDefinitionSkin()
        {
            string bodyName = "CaptainBody";
            string skinName = "FemCaptainMonsoonSkinDefinition";

            try
            {
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                GameObject model = modelLocator.modelTransform.gameObject;
                ModelSkinController controller = model.GetComponent<ModelSkinController>();
                // The same renderer order and seven-renderer minimum apply as for the Fem Captain
                // skin.
                Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);

                SkinDef skinDef = ScriptableObject.CreateInstance<SkinDef>();
                skinDef.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\FemCaptain\\Icons\\FemCaptainMonsoonSkinDefinitionIcon.png");
                skinDef.name = skinName;
                skinDef.nameToken = "ALRIVIA_SKIN_FEMCAPTAINMONSOONSKINDEFINITION_NAME";
                // The base skin below is index 1 of a list that already has the Fem Captain skin
                // appended. If Captain had only one skin, that index is the skin added just
                // before.
                skinDef.rootObject = model;

                //This is one way of doing it "Base Skins", to give it an existing skin as well
                //Without this it will just be replaced as bland captain with only your skin
                skinDef.baseSkins = new SkinDef[]
                {
                    controller.skins[1], 
                };

                skinDef.unlockableDef = null;

                //This is for activating some gameobjects, setting materials, hide som objects, there are bugs for this however
                skinDef.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                skinDef.rendererInfos = Array.Empty<CharacterModel.RendererInfo>();

                //This is the important part, centered around replacing the mesh reference
                //You need to reference certain meshes within the catalog of files and remap them to the mesh file you want
                
                //The undercoat was not replaced, setting it to null for now
                skinDef.meshReplacements = new MeshReplacement[]
                {
                    //Captain
                    new MeshReplacement { mesh = assetBundle.LoadAsset<Mesh>("Assets/captain/Captain.mesh"), renderer = renderers[0] },
                    new MeshReplacement { mesh = null, renderer = renderers[1] },
                    //CaptainChestArmor
                    new MeshReplacement { mesh = assetBundle.LoadAsset<Mesh>("Assets/captain/CaptainChestArmor.mesh"), renderer = renderers[2] },
                    //CaptainCoat
                    new MeshReplacement { mesh = assetBundle.LoadAsset<Mesh>("Assets/captain/CaptainCoat.mesh"), renderer = renderers[3] },
                    //CaptainGunArm
                    new MeshReplacement { mesh = assetBundle.LoadAsset<Mesh>("Assets/captain/CaptainGunArm.mesh"), renderer = renderers[4] },
                    //CaptainHead
                    new MeshReplacement { mesh = assetBundle.LoadAsset<Mesh>("Assets/captain/CaptainHead.mesh"), renderer = renderers[5] },
                    //CaptainUndercoat
                    new MeshReplacement { mesh = assetBundle.LoadAsset<Mesh>("Assets/captain/CaptainUndercoat.mesh"), renderer = renderers[6] }
                };


                //Does nothing
                skinDef.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                //Does nothing
                skinDef.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();

                //Skin Reg
                Array.Resize(ref controller.skins, controller.skins.Length + 1);
                controller.skins[controller.skins.Length - 1] = skinDef;
                // Resize made a new array here too, and the catalog must receive it.
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = controller.skins;

            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogError(e);
            }
        }
    }
}
