/*
 * Each test loads the scene, then drives GUIController.instance either directly or through
 * GUICallbacks and advances the engine with EngineHost.Step or Run. The tests then check which
 * panel is active, the blur flags, the dialog button layout, the wait clock's fill, the car
 * carousel's focus and scale, and the home-screen animations. Frames advances time in steps of
 * 1/30 s, so counts of frames convert to seconds: 60 frames are two seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class GuiTests : SceneTest
{
    private static GUIController Gui
    {
        get { return GUIController.instance; }
    }

    /// <summary>
    /// Steps one frame at a time rather than one large Run, so logic that runs each frame sees
    /// every 1/30 s step.
    /// </summary>
    private static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            EngineHost.Step(1f / 30f);
        }
    }

    /// <summary>
    /// Saving an older bundle version before the load makes the news panel open with blur, and
    /// loading stores the current VERSION_NUMBER. Because of that, a later OpenPanelNews in the
    /// same version leaves the home screen active.
    /// </summary>
    [Fact]
    public void NewsShowsOncePerVersion()
    {
        GameData.SaveBundleVersion("1.0");
        Scene.Load();
        Assert.Equal("News", Gui.GetActivePanelName());
        Assert.True(Gui.IsBlurEnabled());
        Assert.Equal(AMMSettings.VERSION_NUMBER, GameData.LoadBundleVersion());
        Gui.ClosePanelNews();
        Assert.Equal("HomeScreen", Gui.GetActivePanelName());
        Assert.False(Gui.IsBlurEnabled());
        Gui.OpenPanelNews();
        Assert.Equal("HomeScreen", Gui.GetActivePanelName());
    }

    /// <summary>
    /// A dialog reports only its first answer: the No click adds false, and the later Answer(true)
    /// adds nothing. A one-button dialog shows OK, hides the No button's parent and widens the Yes
    /// sprite's anchors to -221 and 220. Creating a two-button dialog again moves the left anchor
    /// back to 20 and shows No.
    /// </summary>
    [Fact]
    public void DialogAnswersOnceAndSwitchesButtonLayout()
    {
        Scene.Load();
        List<bool> answers = new List<bool>();
        Dialog two = Dialog.Create("T", "M", "Yes", "No");
        two.OnComplete += answers.Add;
        // The sprite on the Yes label's parent carries the anchors that change with the button
        // layout.
        UISprite yes = Gui.dialogYes.parent.GetComponent<UISprite>();
        Assert.Equal("BuyDialog", Gui.GetActivePanelName());
        Assert.True(Gui.IsBlurEnabled());
        GUICallbacks.instance.OnClickDialogNo();
        two.Answer(true);
        Assert.Equal(new List<bool> { false }, answers);
        Assert.False(Gui.IsPanelDialog());

        Dialog one = Dialog.Create("T", "M");
        one.OnComplete += answers.Add;
        Assert.Equal("OK", Gui.dialogYes.text);
        Assert.False(Gui.dialogNo.transform.parent.gameObject.activeSelf);
        Assert.Equal(-221, yes.leftAnchor.absolute);
        Assert.Equal(220, yes.rightAnchor.absolute);
        Blur blur3D = Gui.guiWait.cameraGUI3D.GetComponent<Blur>();
        // Turning the 3D GUI camera's blur on by hand checks that closing the dialog also turns
        // that blur off.
        blur3D.enabled = true;
        GUICallbacks.instance.OnClickDialogYes();
        Assert.Equal(new List<bool> { false, true }, answers);
        Assert.False(Gui.IsBlurEnabled() || blur3D.enabled);

        Dialog.Create("T", "M", "Yes", "No");
        Assert.Equal(20, yes.leftAnchor.absolute);
        Assert.True(Gui.dialogNo.transform.parent.gameObject.activeSelf);
    }

    /// <summary>
    /// Three panel sets are opened: car with wait, then car alone, then play with pause.
    /// GetActivePanelName is expected to report Waiting, PlayerCars and Pause for them, so wait
    /// outranks car and pause outranks car and play. After OpenPanelIni and switching the Ini panel
    /// off, the result is Unknown, so none of the earlier panels still counts.
    /// </summary>
    [Fact]
    public void ActivePanelNameCheckedInOrderAndSocialLists()
    {
        Scene.Load();
        Assert.Equal(AMMSettings.VERSION_NUMBER, GameData.LoadBundleVersion());
        Gui.panelCar.SetActive(true);
        Gui.OpenPanelWait();
        Assert.Equal("Waiting", Gui.GetActivePanelName());
        Assert.True(Gui.IsBlurEnabled());
        Blur blur3D = Gui.guiWait.cameraGUI3D.GetComponent<Blur>();
        blur3D.enabled = true;
        Gui.ClosePanelWait();
        Assert.False(Gui.IsBlurEnabled() || blur3D.enabled);
        Assert.Equal("PlayerCars", Gui.GetActivePanelName());
        Gui.panelPlay.SetActive(true);
        Gui.panelPause.SetActive(true);
        Assert.Equal("Pause", Gui.GetActivePanelName());
        Gui.OpenPanelIni();
        Gui.panelIni.SetActive(false);
        Assert.Equal("Unknown", Gui.GetActivePanelName());

        // The social dictionaries are keyed by network name and hand back the same button and
        // label objects the controller holds.
        Assert.Same(Gui.twitterButton, Gui.GetSocialButtons()["Twitter"]);
        Assert.Same(Gui.googlePlusButton, Gui.GetSocialButtons()["GooglePlus"]);
        Assert.Same(Gui.facebookRw, Gui.GetSocialRewardLabels()["Facebook"]);
        Assert.Same(Gui.twitterRw, Gui.GetSocialRewardLabels()["Twitter"]);
    }

    /// <summary>
    /// On a fresh save, Play starts the tutorial with Go hidden. Finishing it hides the tutorial
    /// panel, shows the Go and pause buttons, stores TutorialDone and leaves tutorial mode.
    /// </summary>
    [Fact]
    public void TutorialFinishedShowsControlsAndIsSaved()
    {
        Scene.Load();
        GameController.Instance.Play();
        Assert.True(GameController.Instance.IsDoingTutorial());
        Assert.False(Gui.goButton.activeSelf);
        Gui.OnTutorialFinished();
        Assert.False(Gui.panelTutorial.activeSelf);
        Assert.True(Gui.goButton.activeSelf && Gui.pauseButton.activeSelf);
        Assert.True(GameData.LoadTutorialDone());
        Assert.False(GameController.Instance.IsDoingTutorial());
    }

    /// <summary>
    /// The fill starts at 1 and takes 120 frames (four seconds) per full sweep. After 61 frames it
    /// reads 0.5, and 60 more bring it to 0 with invert set. Another 120 frames return it to 1 with
    /// invert cleared. While the panel is closed the fill is frozen, and reopening resets it to 1
    /// within one frame.
    /// </summary>
    [Fact]
    public void WaitClockPingPongsEachFrame()
    {
        Scene.Load();
        UISprite clock = Gui.guiWait.clock;
        Gui.OpenPanelWait();
        Frames(61);
        Assert.Equal(0.5, clock.fillAmount, 0.01);
        Frames(60);
        Assert.Equal(0, clock.fillAmount, 0.01);
        Assert.True(clock.invert);
        Frames(120);
        Assert.Equal(1, clock.fillAmount, 0.02);
        Assert.False(clock.invert);
        Frames(60);
        Gui.ClosePanelWait();
        float left = clock.fillAmount;
        Frames(10);
        Assert.Equal(left, clock.fillAmount);
        Gui.OpenPanelWait();
        Frames(1);
        Assert.Equal(1, clock.fillAmount);
        Assert.False(clock.invert);
    }

    [Fact]
    public void CarouselFocusesAndScales()
    {
        // The screen size is set before the load, so the scene is built for 1136 by 640.
        EngineHost.SetScreen(1136, 640);
        Scene.Load();
        GUIGrid grid = Gui.carGrid;
        Gui.panelCar.SetActive(true);
        Frames(1);
        // The assertions pair focus 2 with elements[3] at full scale and elements[1] at 0.6, so
        // element indices run one ahead of focus indices.
        Assert.Equal(0, grid.GetFocusedElement());
        grid.FocusOn(2);
        EngineHost.Run(2);
        Assert.Equal(2, grid.GetFocusedElement());
        Assert.Equal(Vector3.one, grid.elements[3].localScale);
        Assert.Equal(new Vector3(0.6f, 0.6f, 0.6f), grid.elements[1].localScale);
    }

    /// <summary>
    /// While a touch is held, dragging past either end reports focus -1 (at x 0) or 4 (at x -5). On
    /// release, -1 wraps to 3 and 4 wraps to 0, so the carousel has four cars, 0 to 3. At x -1.8
    /// the focus is 1.
    /// </summary>
    [Fact]
    public void CarouselWrapsOnlyWhenReleasedAtEitherEnd()
    {
        Scene.Load();
        GUIGrid grid = Gui.carGrid;
        Gui.panelCar.SetActive(true);
        EngineHost.SetTouchCount(1);
        grid.transform.localPosition = new Vector3(-1.8f, 0, 0);
        Frames(1);
        Assert.Equal(1, grid.GetFocusedElement());
        grid.transform.localPosition = Vector3.zero;
        Frames(2);
        Assert.Equal(-1, grid.GetFocusedElement());
        EngineHost.SetTouchCount(0);
        Frames(1);
        Assert.Equal(3, grid.GetFocusedElement());
        EngineHost.SetTouchCount(1);
        grid.transform.localPosition = new Vector3(-5, 0, 0);
        Frames(2);
        Assert.Equal(4, grid.GetFocusedElement());
        EngineHost.SetTouchCount(0);
        Frames(1);
        Assert.Equal(0, grid.GetFocusedElement());
    }

    [Fact]
    public void HomeAnimationsRun()
    {
        Scene.Load();
        Transform rays = GameObject.Find("Rays").transform;
        float z = rays.localEulerAngles.z;
        // The rays are expected to turn 2 degrees about z in half a second.
        EngineHost.Step(0.5f);
        Assert.Equal(z + 2, rays.localEulerAngles.z, 0.01);
        GameObject play = GameObject.Find("PlayButton");
        // By default the play button's mask is 300 by 100, and the spark tween runs between (-300,
        // 100) and (300, -100).
        Assert.Equal(new Vector2(300, 100), play.GetComponent<SpriteMask>().size);
        TweenPosition tween = GameObject.Find("SparkTween").GetComponent<TweenPosition>();
        Assert.Equal(new Vector3(-300, 100, 0), tween.from);
        Assert.Equal(new Vector3(300, -100, 0), tween.to);
        Transform shine = GameObject.Find("Shine").transform;
        // By 3.5 s the shine is partway through a pass, strictly between its ends at 0 and 300.
        EngineHost.Run(3.5f);
        Assert.InRange(shine.localPosition.x, 1, 299);
    }

    /// <summary>
    /// The mask size is the base 300 by 100 scaled by the percentages: 300 × 50% = 150 and 100 ×
    /// 200% = 200. The tween ends are that size times distFactor: -150 × 2 = -300 and 200 × 2 =
    /// 400. The shine stays at 0 through 2.9 s, reaches 300 by 7.4 s and is still there at 8.9 s.
    /// By 10.4 s it is mid-pass again, so it waits at each end between passes.
    /// </summary>
    [Fact]
    public void SparkScalesByPercentAndFactorAndShineWaitsBetweenPasses()
    {
        Scene.Load();
        GUISparkMask spark = GameObject.Find("Spark").GetComponent<GUISparkMask>();
        spark.sizePercentage = new Vector2(50, 200);
        spark.distFactor = 2;
        Frames(1);
        Assert.Equal(new Vector2(150, 200), spark.GetComponent<SpriteMask>().size);
        TweenPosition tween = spark.GetComponentInChildren<TweenPosition>();
        Assert.Equal(new Vector3(-300, 400, 0), tween.from);
        Assert.Equal(new Vector3(300, -400, 0), tween.to);

        Transform shine = GameObject.Find("Shine").transform;
        EngineHost.Run(2.9f);
        Assert.Equal(0, shine.localPosition.x);
        EngineHost.Run(4.5f);
        Assert.InRange(shine.localPosition.x, 299.5f, 300);
        EngineHost.Run(1.5f);
        Assert.InRange(shine.localPosition.x, 299.5f, 300);
        EngineHost.Run(1.5f);
        Assert.InRange(shine.localPosition.x, 0, 299);
    }
}
