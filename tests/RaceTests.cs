/*
 * Drives a race end to end through the loaded scene and asserts on the shared singletons:
 * GameController, GameAttribute, GUIController, GameData and PlayerPrefs. Each test starts a run
 * with Start, advances simulated time with EngineHost.Run or Step, and feeds collisions through
 * Program.Run. The tests cover movement, pause, the side-hit speed restore, reset, lives and
 * shields, the SaveMe continue, scoring, the tutorial and the end-of-run record. Because every
 * singleton is rebuilt per test, the order of calls inside a test is what the asserts depend on.
 */
using UnityEngine;
using Xunit;

public class RaceTests : SceneTest
{
    /// <summary>
    /// The tutorial flag has to be saved before Scene.Load so the loaded scene reads it. Passing
    /// false makes Play begin the tutorial, as TutorialScoresNothingAndSlowsToZero relies on.
    /// TimerTests calls this helper too.
    /// </summary>
    public static GameAttribute Start(bool tutorialDone = true)
    {
        GameData.SaveTutorialDone(tutorialDone);
        Scene.Load();
        GameController.Instance.Play();
        return GameAttribute.Instance;
    }

    [Fact]
    public void PlayStartsRunAndVehicleDrives()
    {
        GameAttribute ga = Start();
        Controller player = GameController.Instance.GetPlayerController();
        // The controller that drives the run sits on the same GameObject the shop shows as the
        // selected car.
        Assert.Same(ShopCharacter.Instance.GetPlayer(), player.gameObject);
        Assert.True(GameController.Instance.PlayerIsRunning());
        Assert.Equal("Gameplay", GUIController.instance.GetActivePanelName());
        // Play counts each started run in the "Races" pref, so the first run stores 1.
        Assert.Equal(1, PlayerPrefs.GetInt("Races"));
        Assert.Equal(10f, ga.sideHitCounterReset, 1);
        // After one simulated second the car is 5 units along z, so it drives at speed 5 (the
        // value SideHitCounterRestoresSpeedOnce restores to). raceTime is 1 and the speed
        // increment is 0.1.
        EngineHost.Run(1);
        Assert.Equal(5f, player.transform.position.z, 2);
        Assert.Equal(1f, GameController.Instance.raceTime, 2);
        Assert.Equal(0.1f, GameController.Instance.GetSpeedTotalInc(), 2);
    }

    [Fact]
    public void PauseFreezesClockCountersAndVehicleUntilResume()
    {
        GameAttribute ga = Start();
        Controller player = GameController.Instance.GetPlayerController();
        // timeMultiply is counted down once per second of running time. Here it starts at 5.
        player.timeMultiply = 5;
        player.Impulse();
        float reset = ga.sideHitCounterReset;
        ga.Pause();
        Assert.Equal(0f, player.GetComponentInChildren<Animator>().speed);
        Assert.True(player.particles.nitro.isPaused);
        // Two seconds pass while paused, and raceTime, the side-hit counter, timeMultiply and the
        // car's position must all stay where they were.
        EngineHost.Run(2);
        Assert.Equal(0f, GameController.Instance.raceTime);
        Assert.Equal(reset, ga.sideHitCounterReset);
        Assert.Equal(5f, player.timeMultiply);
        Assert.Equal(0f, player.transform.position.z);
        ga.Resume();
        Assert.Equal(1f, player.GetComponentInChildren<Animator>().speed);
        Assert.True(player.particles.nitro.isPlaying);
        EngineHost.Run(1);
        // One running second after Resume, both counters drop by exactly 1: the reset counter to
        // reset - 1 and timeMultiply from 5 to 4.
        Assert.Equal(reset - 1, ga.sideHitCounterReset, 2);
        Assert.Equal(4f, player.timeMultiply, 2);
    }

    [Fact]
    public void SideHitCounterRestoresSpeedOnce()
    {
        GameAttribute ga = Start();
        // Runs past the first 10 s so the starting counter is used up before the side hit is
        // triggered.
        EngineHost.Run(10.1f);
        ga.speed -= 2;
        ga.StartSideHitCounter(2, false);
        // Starting the counter sets sideHitCounterReset to 20 here, compared with 10 at the start
        // of a normal run.
        Assert.Equal(20f, ga.sideHitCounterReset, 1);
        EngineHost.Run(4.9f);
        // The 2 speed taken off stays off for 5 s: at 4.9 s speed is still 3, and by 5.1 s it is
        // back to 5.
        Assert.Equal(3f, ga.speed);
        EngineHost.Run(0.2f);
        Assert.Equal(5f, ga.speed);
        EngineHost.Run(20);
        // Twenty more seconds leave speed at 5, so the restore adds its 2 only once.
        Assert.Equal(5f, ga.speed);

        ga.speed -= 2;
        ga.StartSideHitCounter(2, false);
        EngineHost.Run(1);
        // Calling RestoreSideHit before the counter runs out must not lead to a second restore
        // later. Speed ends at 5, not 7, and SideHitSpeedRestored reports true.
        ga.RestoreSideHit();
        EngineHost.Run(10);
        Assert.Equal(5f, ga.speed);
        Assert.True(ga.SideHitSpeedRestored());
    }

    [Fact]
    public void ResetReturnsVehicleAndDropsPendingRestore()
    {
        GameAttribute ga = Start();
        Controller player = GameController.Instance.GetPlayerController();
        EngineHost.Run(11);
        ga.speed -= 2;
        ga.StartSideHitCounter(2, false);
        player.FullMultiply();
        player.timeMagnet = 3;
        // Reset puts the car back at local z 0 and cancels the pending side-hit restore. Six
        // seconds later, longer than the 5 s restore delay, speed is still 3.
        ga.Reset();
        Assert.Equal(0f, player.transform.localPosition.z);
        EngineHost.Run(6);
        Assert.Equal(3f, ga.speed);
        Assert.False(player.IsFullMultiplyActive());
        Assert.Equal(0f, player.timeMagnet);
    }

    [Fact]
    public void TrafficHitCostsALifeUnlessShieldedAndTheLastStopsTheVehicleForSaveMe()
    {
        GameAttribute ga = Start();
        Controller player = GameController.Instance.GetPlayerController();
        ga.life = 2;
        // Hitting the Ball object with no shield costs no life, since life is still 2 at the next
        // assert.
        Program.Run("hit Vehicle01 Ball");
        player.Shield();
        Program.Run("hit Vehicle01 EnemyRandom1");
        Assert.Equal(2f, ga.life);
        // Five seconds later the shield no longer protects. A hit reported with the enemy as the
        // first object still costs a life.
        EngineHost.Run(5);
        Program.Run("hit EnemyRandom1 Vehicle01");
        Assert.Equal(1f, ga.life);
        Program.Run("hit Vehicle01 EnemyRandomXL");
        Assert.Equal(0f, ga.life);
        // Losing the last life stops the car in place and opens the SaveMe panel instead of ending
        // the run.
        float z = player.transform.position.z;
        EngineHost.Run(1);
        Assert.Equal(z, player.transform.position.z);
        Assert.Equal("SaveMe", GUIController.instance.GetActivePanelName());
    }

    [Fact]
    public void SecondRunStartsAtTheStartLineWithoutGrowingThePool()
    {
        GameAttribute ga = Start();
        EngineHost.Run(20);
        ga.life = 0;
        // 5.2 s is longer than the SaveMe countdown, so the first run ends before Play is called
        // again.
        EngineHost.Run(5.2f);
        GameController.Instance.Play();
        Assert.Equal(0f, GameController.Instance.GetPlayerController().transform.position.z);
        EngineHost.Run(1);
        // After the second run starts, exactly 4 PullObject instances exist, so starting again
        // reuses the pool instead of adding to it.
        Assert.Equal(4, Resources.FindObjectsOfTypeAll(typeof(PullObject)).Length);
    }

    [Fact]
    public void ScoreAddMultipliesAndDropsAdditionsReachingCap()
    {
        GameData.SaveMissionGroup(1);
        GameAttribute ga = Start();
        Controller player = GameController.Instance.GetPlayerController();
        // Traced with mission group 1 as set above. With no multiplier, 10 adds 20. With
        // multiplyValue 2 and timeMultiply active it adds 40 (total 60). With FullMultiply also
        // active it adds 120 (total 180), which the points label shows as "+120".
        ga.ScoreAdd(10, "+");
        Assert.Equal(20f, ga.distance);
        ga.multiplyValue = 2;
        player.timeMultiply = 5;
        ga.ScoreAdd(10, "+");
        Assert.Equal(60f, ga.distance);
        player.FullMultiply();
        ga.ScoreAdd(10, "+");
        Assert.Equal(180f, ga.distance);
        Assert.Equal("+120", GUIController.instance.pointsLabel.text);
        GameController.Instance.scoreMax = 300;
        // With scoreMax 300, adding another 120 would reach 300, so the whole addition is dropped
        // and distance stays 180. Adding 0.9 gives 10.8, which stays under the cap: 190.8.
        ga.ScoreAdd(10, "+");
        Assert.Equal(180f, ga.distance);
        ga.ScoreAdd(0.9f, "+");
        Assert.Equal(190.8f, ga.distance, 3);
    }

    [Fact]
    public void TutorialScoresNothingAndSlowsToZero()
    {
        GameAttribute ga = Start(false);
        Assert.True(GameController.Instance.IsDoingTutorial());
        // A tutorial run starts with sideHitCounterReset at 5 instead of 10.
        Assert.Equal(5f, ga.sideHitCounterReset, 1);
        ga.ScoreAdd(10, "+");
        Assert.Equal(0f, ga.distance);
        ga.speed = 0.7f;
        // Each call takes 0.5 off the speed and does not go below zero: 0.7 becomes 0.2, then 0.
        // NormalSpeedTutorial sets the speed back to 5.
        ga.SlowSpeedTutorial();
        Assert.Equal(0.2f, ga.speed, 4);
        ga.SlowSpeedTutorial();
        Assert.Equal(0f, ga.speed);
        ga.NormalSpeedTutorial();
        Assert.Equal(5f, ga.speed);
    }

    [Fact]
    public void SaveMeContinuesWithBucksOrVideo()
    {
        GameData.SaveBill(5);
        GameAttribute ga = Start();
        int saved = 0;
        GameController.Instance.OnPlayerUsedSaveMe += () => saved++;
        ga.distance = 40;
        ga.life = 0;
        EngineHost.Run(2);
        Assert.Equal("SaveMe", GUIController.instance.GetActivePanelName());
        // Two seconds into the SaveMe panel, the countdown label reads "4".
        Assert.Equal("4", GUIController.instance.saveMeCountDownLabel.text);
        // With 5 bucks saved, continuing spends all 5. It raises OnPlayerUsedSaveMe once, sets
        // life to 1, keeps distance at 40 and goes back to Gameplay.
        GUICallbacks.instance.OnClickGPSaveMe();
        Assert.Equal(0, GameData.LoadBill());
        Assert.Equal(1, saved);
        Assert.Equal(1f, ga.life);
        Assert.Equal(40f, ga.distance);
        Assert.Equal("Gameplay", GUIController.instance.GetActivePanelName());

        ga.life = 0;
        // One step lets the zero life be noticed again. With no bucks left, the click opens the
        // bills panel and sets the BuyingNutsFromSaveMe flag instead of continuing.
        EngineHost.Step(0.1f);
        GUICallbacks.instance.OnClickGPSaveMe();
        Assert.True(GUIController.instance.panelBills.activeSelf);
        Assert.True(GameData.LoadBuyingNutsFromSaveMe());
        EngineHost.Run(10);
        // After ten seconds the SaveMe panel is showing again, and finishing the video continues
        // the run a second time.
        Assert.Equal("SaveMe", GUIController.instance.GetActivePanelName());
        GUICallbacks.instance.OnGPSaveMeVideoComplete();
        Assert.Equal(2, saved);
        Assert.True(GameController.Instance.PlayerIsRunning());
    }

    [Fact]
    public void CountdownEndsRunAndSavesOnlyBetterDistance()
    {
        GameAttribute ga = Start();
        int finished = 0;
        GameController.Instance.OnGameFinished += () => finished++;
        ga.distance = 123.7f;
        ga.life = 0;
        EngineHost.Run(5.2f);
        Assert.Equal(1, finished);
        Assert.Equal("Score", GUIController.instance.GetActivePanelName());
        // The score label shows the distance truncated to a whole number: 123.7 appears as "123".
        // The player controller is gone once the run ends.
        Assert.Equal("123", GUIController.instance.scoreLabel.text);
        Assert.Null(GameController.Instance.GetPlayerController());
        Assert.Equal(123.7f, GameData.LoadBestDistance());
        Assert.Equal(1, GameData.RecordsDone);

        GameController.Instance.Play();
        ga.distance = 100;
        ga.life = 0;
        EngineHost.Run(5.2f);
        // A later run with a lower distance (100) leaves the best distance at 123.7 and
        // RecordsDone at 1.
        Assert.Equal(123.7f, GameData.LoadBestDistance());
        Assert.Equal(1, GameData.RecordsDone);
    }
}
