// One test a job of the plugins, started by the example's host. The stand-ins keep the game's static
// state, so the tests share one start and, in one class, don't run in parallel.
using System;
using System.IO;
using System.Linq;
using FemCaptain;
using RoR2;
using UnityEngine;
using Xunit;

/// <summary>
/// This is the class fixture, which xUnit builds once for PluginTests, so the plugins load, the
/// catalogs fill and English loads a single time for all the tests.
/// </summary>
public class GameStart
{
    public readonly GameObject Body;

    public GameStart()
    {
        Host.Start("en");
        // Tests compare against this prefab by reference, and the last test hands it back to the
        // catalog after emptying it.
        Body = BodyCatalog.FindBodyPrefab("CaptainBody");
    }
}

public class PluginTests : IClassFixture<GameStart>
{
    private readonly GameStart game;

    public PluginTests(GameStart game)
    {
        this.game = game;
    }

    /// <summary>
    /// The catalog is looked up on each use, so the tests see whatever array it holds now; the
    /// index is 0, since the host builds a single body.
    /// </summary>
    private SkinDef[] Skins => BodyCatalog.skins[BodyCatalog.FindBodyIndex(game.Body)];

    [Fact]
    public void FemCaptainPluginAddsItsSkinsOnceTheBodyCatalogIsAvailable()
    {
        SkinDef[] skins = game.Body.GetComponentInChildren<ModelSkinController>().skins;
        // Assert.Same demands one array object shared by the controller and the catalog, not just
        // equal contents.
        Assert.Same(skins, Skins);
        // The host's two skins stay first and the plugin's two follow; Take(4) leaves out the two
        // added when SurvivorCatalog.Init runs.
        Assert.Equal(["skinCaptainDefault", "skinCaptainAlt", "FemCaptainSkinDefinition", "FemCaptainMonsoonSkinDefinition"], skins.Take(4).Select(skin => skin.name));
        // Single throws unless baseSkins holds exactly one skin, so each added skin must sit over
        // one host skin only.
        Assert.Same(skins[0], skins[2].baseSkins.Single());
        Assert.Same(skins[1], skins[3].baseSkins.Single());
        // A blank bundle asset is named by its path, so this checks which path was loaded; this
        // one is written with backslashes, unlike the mesh paths.
        Assert.Equal("Assets\\SkinMods\\FemCaptain\\Icons\\FemCaptainMonsoonSkinDefinitionIcon.png", skins[3].icon.name);
        // There is one replacement per renderer, in the depth-first order GetComponentsInChildren
        // gives, which is the seven parts in the order the host made them.
        Assert.Equal(game.Body.GetComponentsInChildren<Renderer>(true), skins[3].meshReplacements.Select(replacement => replacement.renderer));
        // The null entry is the second renderer, CaptainHidden, which is given no mesh; Describe
        // prints such a replacement as hidden.
        Assert.Equal(["Assets/captain/Captain.mesh", null, "Assets/captain/CaptainChestArmor.mesh", "Assets/captain/CaptainCoat.mesh",
            "Assets/captain/CaptainGunArm.mesh", "Assets/captain/CaptainHead.mesh", "Assets/captain/CaptainUndercoat.mesh"],
            skins[2].meshReplacements.Select(replacement => replacement.mesh?.name));
    }

    [Fact]
    public void FemCaptainAddsItsSkinsWhenSurvivorCatalogInitRuns()
    {
        // Indices 4 and 5 hold the skins added through the SurvivorCatalog.Init hooks, after the
        // four checked in the first test.
        SkinDef naval = Skins[4], admiral = Skins[5];
        Assert.Equal(["CAPTAINFEM_SKIN", "CAPTAINFEMADMIRAL_SKIN"], new[] { naval.name, admiral.name });
        Assert.Same(Skins[0], admiral.baseSkins.Single());
        Assert.Equal(["Assets/captain/matCaptainAlt.mat", "Assets/captain/matCaptainAlt.mat", "Assets/captain/matCaptainArmorAlt.mat", "Assets/captain/matCaptainJacketAlt.mat",
            "Assets/captain/matCaptainRobotBitsAlt.mat", "Assets/captain/matCaptainRobotBitsAlt.mat", "Assets/captain/matCaptainAlt.mat"],
            admiral.rendererInfos.Select(info => info.defaultMaterial.name));
        // Unlike skins[2], this skin gives the second renderer a mesh asset rather than null.
        Assert.Equal("Assets/captain/null.mesh", admiral.meshReplacements[1].mesh.name);
        // IconColours reads one edge pixel a side, so each colour is the triangle CreateSkinIcon
        // drew there, in the order top, right, bottom, left.
        Assert.Equal([Color.black, Color.yellow, Color.red, Color.gray], Host.IconColours(naval.icon));
        Assert.Equal([Color.white, new Color(0.882f, 0.803f, 0.419f), Color.cyan, Color.yellow], Host.IconColours(admiral.icon));
    }

    [Theory]
    [InlineData("en")]
    [InlineData("fr")]
    public void FemCaptainPluginNamesItsSkinsThroughTheLanguage(string languageName)
    {
        // This is a fresh Language rather than the host's, and running LoadStrings again runs its
        // hooks on this instance; both theory cases expect the English names.
        Language language = new Language(languageName);
        language.LoadStrings();
        Assert.Equal(["ALRIVIA_SKIN_FEMCAPTAINSKINDEFINITION_NAME", "ALRIVIA_SKIN_FEMCAPTAINMONSOONSKINDEFINITION_NAME"], new[] { Skins[2].nameToken, Skins[3].nameToken });
        // An unset token would come back as the token itself, not null, so a missing string fails
        // here with the token shown.
        Assert.Equal(["Fleet Captain", "Grand Admiral"], new[] { language.GetLocalizedStringByToken(Skins[2].nameToken), language.GetLocalizedStringByToken(Skins[3].nameToken) });
    }

    [Fact]
    public void FemCaptainPluginLogsASkinItCannotAddAndTheGameGoesOn()
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        // With no bodies, FindBodyPrefab gives null, and the plugin's skin adding must log the
        // failure rather than throw out of AddComponent.
        BodyCatalog.SetBodyPrefabs([]);
        try
        {
            // AddComponent runs the new component's Awake at once, so the plugin's start-up work
            // all happens inside this try.
            new GameObject("BepInEx").AddComponent<FemCaptainPlugin>();
        }
        finally
        {
            // The finally restores the catalog and the console even if the plugin throws, because
            // the fixture's state is shared with the other tests.
            BodyCatalog.SetBodyPrefabs([game.Body]);
            Console.SetOut(console);
        }
        // Console.WriteLine ends lines with Environment.NewLine, so these expectations hold only
        // where that is a bare line feed.
        Assert.Contains("[Warning:Fem Captain] Failed to add \"FemCaptainSkinDefinition\" skin to \"CaptainBody\"\n[Error:Fem Captain] System.NullReferenceException", log.ToString());
        Assert.Contains("[Warning:Fem Captain] Failed to add \"FemCaptainMonsoonSkinDefinition\" skin to \"CaptainBody\"\n[Error:Fem Captain] System.NullReferenceException", log.ToString());
        // The count is still two host, two plugin and two Init skins, rebuilt from the controller,
        // so the failed run added none.
        Assert.Equal(6, Skins.Length);
    }
}
