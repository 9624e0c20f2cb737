/*
 * Registers two extra skins for the game's Captain survivor when the plugin loads. Awake reads an
 * asset bundle embedded in the assembly and registers it with R2API's ResourcesAPI under the
 * "@FemCaptain" prefix, so that later Resources.Load calls with that prefix resolve to the
 * bundle's materials and meshes. It then hooks SurvivorCatalog.Init so that skin creation runs
 * only after the game has filled its survivor catalog. AddFemCaptainSkin builds two LoadoutAPI
 * skin descriptions against the Captain body prefab, appends them to the model's
 * ModelSkinController, and writes the enlarged skin array into BodyCatalog's private skins table.
 */
using BepInEx;
using System.IO;
using R2API;
using R2API.Utils;
using UnityEngine;
using RoR2;
using System.Reflection;

namespace FemCaptain
{
    /// <summary>
    /// The R2API submodule list has to include LoadoutAPI and ResourcesAPI, which AddFemCaptainSkin
    /// and Awake call directly.
    /// </summary>
    [BepInDependency("com.bepis.r2api")]
    [R2APISubmoduleDependency(new string[]
    {
        "PrefabAPI",
        "LoadoutAPI",
        "SurvivorAPI",
        "ResourcesAPI"
    })]
    [BepInPlugin("com.quavaTo.FemCaptain", "Fem Captain Skin", "1.0.0")]
    public class FemCaptain : BaseUnityPlugin
    {
        // Everything here runs once, when the plugin loads. Registering the resource provider must
        // happen before AddFemCaptainSkin calls Resources.Load, and the hook only defers that
        // method until survivor catalog setup.
        private void Awake()
        {
            // The resource name is the assembly's default namespace plus the embedded file's name,
            // so renaming either changes this lookup.
            using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("FemCaptain.femcap"))
            {
                AssetBundle resources = AssetBundle.LoadFromStream(manifestResourceStream);
                // The "@FemCaptain" prefix here must match the start of every asset path loaded in
                // AddFemCaptainSkin, or those loads will not reach this bundle.
                ResourcesAPI.AddProvider(new AssetBundleResourcesProvider("@FemCaptain", resources));
            }

            // A MonoMod hook: orig is the game's own SurvivorCatalog.Init.
            On.RoR2.SurvivorCatalog.Init += (orig) =>
            {
                // The original init runs first so that GetSurvivorDef in AddFemCaptainSkin finds
                // the Captain entry filled in.
                orig();
                AddFemCaptainSkin();
            };
        }
        // Builds both skins, appends them to the Captain's skin list, and pushes that list into
        // BodyCatalog. Each renderer index is paired with one material and one mesh in both skins,
        // so the two skins can differ only in the materials they load.
        private void AddFemCaptainSkin()
        {
            SurvivorDef captainBaseSurvivorDef = SurvivorCatalog.GetSurvivorDef(SurvivorIndex.Captain);
            GameObject captainBodyPrefab = captainBaseSurvivorDef.bodyPrefab;

            // Passing true includes inactive children. The array is indexed 0 through 6 below, so
            // the prefab must yield at least seven renderers, in the order these materials and
            // meshes were made for, or the indexing fails or dresses the wrong parts.
            Renderer[] renderers = captainBodyPrefab.GetComponentsInChildren<Renderer>(true);
            // The first ModelSkinController found under the prefab; its GameObject becomes each
            // skin's RootObject, and its skins array is what both new skins extend.
            ModelSkinController skinController = captainBodyPrefab.GetComponentInChildren<ModelSkinController>();
            GameObject captainModel = skinController.gameObject;

            // BaseSkins takes skinController.skins[0], the skin already in the first slot, which
            // is read before either resize below adds entries. Each Resources.Load path starts
            // with the prefix registered in Awake.
            LoadoutAPI.SkinDefInfo femCaptainSkinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                Icon = LoadoutAPI.CreateSkinIcon(Color.black, Color.yellow, Color.red, Color.gray),
                Name = "CAPTAINFEM_SKIN",
                NameToken = "Naval Officer",
                RootObject = captainModel,
                BaseSkins = new SkinDef[]
                {
                    skinController.skins[0]
                },
                UnlockableName = "",
                GameObjectActivations = new SkinDef.GameObjectActivation[0],
                RendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        // Renderers 0, 1 and 6 share matCaptain and renderers 4 and 5 share
                        // matCaptainRobotBits, so seven renderers use four distinct materials.
                        defaultMaterial = Resources.Load<Material>("@FemCaptain:Assets/captain/matCaptain.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[0]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = Resources.Load<Material>("@FemCaptain:Assets/captain/matCaptain.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[1]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = Resources.Load<Material>("@FemCaptain:Assets/captain/matCaptainArmor.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[2]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = Resources.Load<Material>("@FemCaptain:Assets/captain/matCaptainJacket.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[3]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = Resources.Load<Material>("@FemCaptain:Assets/captain/matCaptainRobotBits.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[4]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = Resources.Load<Material>("@FemCaptain:Assets/captain/matCaptainRobotBits.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[5]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = Resources.Load<Material>("@FemCaptain:Assets/captain/matCaptain.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[6]
                    }
                },
                MeshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        // MeshReplacements use the same index-to-renderer pairing as RendererInfos
                        // above, one mesh per renderer from 0 to 6.
                        mesh = Resources.Load<Mesh>("@FemCaptain:Assets/captain/Captain.mesh"),
                        renderer = renderers[0]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = Resources.Load<Mesh>("@FemCaptain:Assets/captain/null.mesh"),
                        renderer = renderers[1]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = Resources.Load<Mesh>("@FemCaptain:Assets/captain/CaptainChestArmor.mesh"),
                        renderer = renderers[2]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = Resources.Load<Mesh>("@FemCaptain:Assets/captain/CaptainCoat.mesh"),
                        renderer = renderers[3]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = Resources.Load<Mesh>("@FemCaptain:Assets/captain/CaptainGunArm.mesh"),
                        renderer = renderers[4]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = Resources.Load<Mesh>("@FemCaptain:Assets/captain/CaptainHead.mesh"),
                        renderer = renderers[5]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = Resources.Load<Mesh>("@FemCaptain:Assets/captain/CaptainUndercoat.mesh"),
                        renderer = renderers[6]
                    }
                },
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0]
            };

            // Built the same way as the first skin, but with its own icon colours, name and token,
            // and the "Alt" variants of each material.
            LoadoutAPI.SkinDefInfo femCaptainAdmiralSkinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                Icon = LoadoutAPI.CreateSkinIcon(Color.white, new Color(0.882f, 0.803f, 0.419f), Color.cyan, Color.yellow),
                Name = "CAPTAINFEMADMIRAL_SKIN",
                NameToken = "Grand Admiral",
                RootObject = captainModel,
                BaseSkins = new SkinDef[]
                {
                    skinController.skins[0]
                },
                UnlockableName = "",
                GameObjectActivations = new SkinDef.GameObjectActivation[0],
                RendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        // The material sharing matches the first skin: renderers 0, 1 and 6 take
                        // matCaptainAlt and renderers 4 and 5 take matCaptainRobotBitsAlt.
                        defaultMaterial = Resources.Load<Material>("@FemCaptain:Assets/captain/matCaptainAlt.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[0]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = Resources.Load<Material>("@FemCaptain:Assets/captain/matCaptainAlt.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[1]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = Resources.Load<Material>("@FemCaptain:Assets/captain/matCaptainArmorAlt.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[2]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = Resources.Load<Material>("@FemCaptain:Assets/captain/matCaptainJacketAlt.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[3]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = Resources.Load<Material>("@FemCaptain:Assets/captain/matCaptainRobotBitsAlt.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[4]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = Resources.Load<Material>("@FemCaptain:Assets/captain/matCaptainRobotBitsAlt.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[5]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = Resources.Load<Material>("@FemCaptain:Assets/captain/matCaptainAlt.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[6]
                    }
                },
                MeshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        // These mesh paths and renderer indices are identical to the first skin's,
                        // so only the materials tell the two skins apart.
                        mesh = Resources.Load<Mesh>("@FemCaptain:Assets/captain/Captain.mesh"),
                        renderer = renderers[0]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = Resources.Load<Mesh>("@FemCaptain:Assets/captain/null.mesh"),
                        renderer = renderers[1]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = Resources.Load<Mesh>("@FemCaptain:Assets/captain/CaptainChestArmor.mesh"),
                        renderer = renderers[2]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = Resources.Load<Mesh>("@FemCaptain:Assets/captain/CaptainCoat.mesh"),
                        renderer = renderers[3]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = Resources.Load<Mesh>("@FemCaptain:Assets/captain/CaptainGunArm.mesh"),
                        renderer = renderers[4]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = Resources.Load<Mesh>("@FemCaptain:Assets/captain/CaptainHead.mesh"),
                        renderer = renderers[5]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = Resources.Load<Mesh>("@FemCaptain:Assets/captain/CaptainUndercoat.mesh"),
                        renderer = renderers[6]
                    }
                },
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0]
            };

            // Array.Resize allocates a new, longer array and assigns it to the field through ref.
            // For example, with two existing skins the length becomes 3 and the next line fills
            // index 2.
            System.Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
            skinController.skins[skinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(femCaptainSkinDefInfo);

            // Continuing that example, the length grows from 3 to 4 and the new skin lands at
            // index 3, so the order the two skins are appended in sets their slot order.
            System.Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
            skinController.skins[skinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(femCaptainAdmiralSkinDefInfo);

            // Array.Resize left the controller holding a new array, so BodyCatalog's per-body
            // entry for Captain still points at the old, shorter one until it is replaced here.
            // The table is a non-public static field read by name through R2API's Reflection
            // helper.
            SkinDef[][] skins = Reflection.GetFieldValue<SkinDef[][]>(typeof(BodyCatalog), "skins");
            // FindBodyIndex looks up the Captain body prefab's slot, which then receives the
            // controller's enlarged array.
            skins[BodyCatalog.FindBodyIndex(captainBodyPrefab)] = skinController.skins;
            // Writes the table array back into the static field by the same name.
            Reflection.SetFieldValue(typeof(BodyCatalog), "skins", skins);
        }
    }
}
