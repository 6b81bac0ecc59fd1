/*
 * Checks the device profile the GUI picks for a screen size: the device name, UIRoot height
 * settings and background texture. It also checks that refreshing a panel applies a new size, and
 * that names and terms come from the language file. Profile rebuilds the engine state and scene
 * for each size, so several sizes can be checked in one test.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ScreenTests : SceneTest
{
    private static UIRoot Root
    {
        get { return GUIResolution.instance.GetComponent<UIRoot>(); }
    }

    private static string Texture
    {
        get { return GameObject.Find("Background").GetComponent<UITexture>().mainTexture.name; }
    }

    private static string Profile(int width, int height)
    {
        // Reset has to come before SetScreen and Scene.Load, because the profile is chosen while
        // the scene loads.
        EngineHost.Reset();
        EngineHost.SetScreen(width, height);
        Scene.Load();
        // Joins the chosen device name, the root's manualHeight and the background texture name
        // into a single string, so each case is one assert.
        return GUIResolution.instance.GetDevice().name + " " + Root.manualHeight + " " + Texture;
    }

    [Fact]
    public void NamesAndTermsComeFromTheLanguageFile()
    {
        Scene.Load();
        // The names come from the language file through their entries, so index 3 of players and
        // skins is read here.
        Assert.Equal("Street Runner", ShopCharacter.Instance.players[0].name);
        Assert.Equal("Thunder Bolt", ShopCharacter.Instance.players[3].name);
        Assert.Equal("Gold Champion", ShopCharacter.Instance.skins[3].name);
        Assert.Equal("Not enough coins", TranslationsManager.Instance.GetTranslationWithCategoryAndId("TEXTOS", "TEXTO_03"));
    }

    [Fact]
    public void RemovedLanguageIsGoneForLaterLookups()
    {
        TranslationsManager tm = TranslationsManager.Instance;
        Assert.Equal(new List<string> { "English", "Spanish" }, tm.Languages);
        tm.RemoveLanguage("English");
        Assert.Equal(new List<string> { "Spanish" }, tm.Languages);
        // After English is removed, lookups answer in Spanish, and an unknown id returns null.
        Assert.Equal("Sí", tm.GetTranslationWithFullId("TEXTOS/TEXTO_01"));
        Assert.Null(tm.GetTranslationWithFullId("TEXTOS/NONE"));
    }

    [Fact]
    public void PhoneScreenGetsPhoneProfile()
    {
        EngineHost.SetScreen(1136, 640);
        Scene.Load();
        Assert.Equal("iPhone5", GUIResolution.instance.GetDevice().name);
        // The phone profile sets a constrained root whose manual, minimum and maximum heights are
        // all 640.
        Assert.Equal(UIRoot.Scaling.Constrained, Root.scalingStyle);
        Assert.Equal(640, Root.manualHeight);
        Assert.Equal(640, Root.minimumHeight);
        Assert.Equal(640, Root.maximumHeight);
        Assert.Equal("BackgroundPhone", Texture);
    }

    [Fact]
    public void ExactSizeFirstThenNearestAspectInEitherOrientation()
    {
        // Exact sizes match a device in either orientation; portrait iPad2x uses height 1024.
        // Otherwise the nearest aspect ratio wins: 800x600 (1.33) gives iPad, 900x1440 (1.6) gives
        // Nexus7, and 1000x700 (about 1.43) gives iPhone4.
        Assert.Equal("iPad2x 768 BackgroundTablet", Profile(2048, 1536));
        Assert.Equal("iPad2x 1024 BackgroundTablet", Profile(1536, 2048));
        Assert.Equal("iPad 768 BackgroundTablet", Profile(800, 600));
        Assert.Equal("Nexus7 1280 BackgroundTablet", Profile(900, 1440));
        Assert.Equal("iPhone4 640 BackgroundPhone", Profile(1000, 700));
    }

    [Fact]
    public void RefreshResizesRootsTexturesAndCollidersButNotFixedRoots()
    {
        GameObject fixedRoot = new GameObject("FixedRoot");
        // A root tagged NonResizableUIRoot is skipped by the refresh, so it keeps its manualHeight
        // of 720.
        fixedRoot.tag = "NonResizableUIRoot";
        UIRoot kept = fixedRoot.AddComponent<UIRoot>();
        Scene.Load();
        Assert.Equal(768, Root.manualHeight);
        Assert.Equal("BackgroundTablet", Texture);
        EngineHost.SetScreen(960, 640);
        // GetResolution picks the new profile for 960x640, and RefreshPanel then applies it to the
        // roots, textures and colliders.
        GUIResolution.instance.GetResolution();
        GameObject play = GameObject.Find("PlayButton");
        play.GetComponent<UISprite>().width = 200;
        GUIResolution.instance.RefreshPanel(GUIController.instance.panelIni);
        Assert.Equal(640, Root.manualHeight);
        Assert.Equal("BackgroundPhone", Texture);
        Assert.Equal(720, kept.manualHeight);
        // The collider is resized later, not during the refresh call. After 0.2 s its size matches
        // the sprite: width 200 and height 100.
        EngineHost.Run(0.2f);
        Assert.Equal(new Vector3(200, 100, 0), play.GetComponent<BoxCollider>().size);
    }
}
