/*
 * Runs a single race from Play to FinishRun. Play takes the selected vehicle's Controller, resets
 * GameAttribute and the panels and raises OnPlay. Update then advances the race clock and speed
 * increase while the player is running. When lives reach zero, Update opens the save-me panel and
 * counts down. SaveMe resumes the run through GameAttribute and OnPlayerUsedSaveMe, while a
 * countdown reaching zero calls FinishRun, which stores a best distance, shows the score and
 * raises OnGameFinished. IsPlaying needs both GameAttribute.isPlaying and a non-null
 * playerController.
 */
using UnityEngine;

/// <summary>
/// Starts and ends a run, the race clock, the speed increase and the save-me countdown.
/// </summary>
public class GameController : MonoBehaviour
{
    public delegate void GameEventHandler();
    public event GameEventHandler OnPlay;
    public event GameEventHandler OnPlayerUsedSaveMe;
    public event GameEventHandler OnGameFinished;

    public float speedMax;
    public float fullMultiplyValue;
    public float scoreMax;
    public float sizeLaneX;
    public float speedIncrease;
    public float saveMeTime;
    public int consumibleItemsMax;
    public int saveMePrice;

    [HideInInspector]
    public bool noAds;
    [HideInInspector]
    public bool coinsx2;
    [HideInInspector]
    public float raceTime;

    public GameObject billParticles;
    public GameObject roadParticles;
    public GameObject dustParticles;

    public ControllerEnemyRandom[] enemiesRandom;
    public ControllerEnemyRandom enemyRandomXL;

    private Controller playerController;
    private float speedTotalInc;
    private bool saveMeOpen;
    private bool saveMeCountDownPaused;
    private float saveMeCountDown;

    public static GameController Instance { get; private set; }

    void Awake()
    {
        Instance = this;
        noAds = GameData.LoadNoAds();
        coinsx2 = GameData.LoadCoinsx2();
    }

    void Update()
    {
        if (!IsPlaying())
        {
            return;
        }

        // The clock and speed increase stop while paused or out of lives, so the save-me wait adds
        // neither. Example: a speedIncrease of 0.5 over 10 running seconds gives a speedTotalInc
        // of 5.
        if (!GameAttribute.Instance.pause && GameAttribute.Instance.life > 0)
        {
            raceTime += Time.deltaTime;
            speedTotalInc += speedIncrease * Time.deltaTime;
        }

        if (GameAttribute.Instance.life <= 0)
        {
            // saveMeOpen makes the panel open once per loss of all lives. The first frame only
            // sets the countdown, so it starts falling on the next frame. Example: with a
            // saveMeTime of 5, after 1.3 s the countdown is 3.7 and the label shows CeilToInt(3.7)
            // = 4.
            if (!saveMeOpen)
            {
                saveMeOpen = true;
                saveMeCountDownPaused = false;
                saveMeCountDown = saveMeTime;
                GUIController.instance.panelSaveMe.SetActive(true);
            }
            else if (!saveMeCountDownPaused)
            {
                // PauseSaveMeCountDown holds the countdown here and ResumeSaveMeCountDown releases
                // it.
                saveMeCountDown -= Time.deltaTime;
            }

            // A saveMeTime of 0 or less ends the run on the same frame the panel opens.
            if (saveMeCountDown <= 0)
            {
                FinishRun();
            }
            else
            {
                GUIController.instance.saveMeCountDownLabel.text = Mathf.CeilToInt(saveMeCountDown).ToString();
            }
        }
    }

    public void Play()
    {
        // TimerOfferController counts races between offer pop-ups.
        PlayerPrefs.SetInt("Races", PlayerPrefs.GetInt("Races", 0) + 1);
        PlayerPrefs.Save();

        // The vehicle comes from ShopCharacter's current player object, which must carry a
        // Controller.
        playerController = ShopCharacter.Instance.GetPlayer().GetComponent<Controller>();
        playerController.enabled = true;
        // GameAttribute is reset here and initialised again by Init after the local counters are
        // cleared, so OnPlay subscribers run last and see both.
        GameAttribute.Instance.Reset();
        ShopCharacter.Instance.StartAnimation();

        GUIController.instance.panelIni.SetActive(false);
        GUIController.instance.panelPlay.SetActive(true);
        // On a first run the tutorial panel replaces the go and pause buttons until EnableGo and
        // EnablePauseBtt turn them back on.
        if (!GameData.LoadTutorialDone())
        {
            GUIController.instance.panelTutorial.SetActive(true);
            GUIController.instance.goButton.SetActive(false);
            GUIController.instance.pauseButton.SetActive(false);
        }

        raceTime = 0;
        speedTotalInc = 0;
        saveMeOpen = false;
        saveMeCountDownPaused = false;
        saveMeCountDown = 0;

        GameAttribute.Instance.Init();

        if (OnPlay != null)
        {
            OnPlay();
        }
    }

    public void SaveMe()
    {
        // If GameAttribute still reports no lives after this, the next Update opens the panel
        // again with a fresh countdown.
        saveMeOpen = false;
        saveMeCountDownPaused = false;
        GUIController.instance.panelSaveMe.SetActive(false);
        GameAttribute.Instance.ResetAttributesSaveMe();

        if (OnPlayerUsedSaveMe != null)
        {
            OnPlayerUsedSaveMe();
        }
    }

    private void FinishRun()
    {
        saveMeOpen = false;
        // Clearing playerController makes IsPlaying false. That stops this Update, the vehicle's
        // Update and the chase coroutine's loop.
        GameAttribute.Instance.isPlaying = false;
        playerController.enabled = false;
        playerController = null;

        float distance = GameAttribute.Instance.distance;
        // Only a strictly greater distance counts as a record, and the record count and the
        // distance are flushed together.
        if (distance > GameData.LoadBestDistance())
        {
            GameData.SaveBestDistance(distance);
            GameData.RecordsDone += 1;
            GameData.SaveToDisk();
        }

        GUIController.instance.panelPlay.SetActive(false);
        GUIController.instance.panelSaveMe.SetActive(false);
        GUIController.instance.panelScore.SetActive(true);
        // The score shows the distance truncated, so 123.9 displays as 123.
        GUIController.instance.scoreLabel.text = ((int)distance).ToString();

        if (OnGameFinished != null)
        {
            OnGameFinished();
        }
    }

    public void PauseSaveMeCountDown()
    {
        saveMeCountDownPaused = true;
    }

    public void ResumeSaveMeCountDown()
    {
        saveMeCountDownPaused = false;
    }

    public bool IsPlaying()
    {
        // Play sets the controller and FinishRun clears it, so this is true only between the two.
        return GameAttribute.Instance.isPlaying && playerController != null;
    }

    public bool PlayerIsRunning()
    {
        // Running also requires that the game is not paused and that a life remains.
        return IsPlaying() && !GameAttribute.Instance.pause && GameAttribute.Instance.life > 0;
    }

    public bool IsDoingTutorial()
    {
        return IsPlaying() && !GameData.LoadTutorialDone();
    }

    public Controller GetPlayerController()
    {
        return playerController;
    }

    public ControllerEnemyFollow GetEnemyFollowController()
    {
        // The chaser is looked up again on every call from ShopCharacter's enemy object.
        return ShopCharacter.Instance.GetEnemy().GetComponent<ControllerEnemyFollow>();
    }

    public ControllerEnemyRandom[] GetEnemyRandomController()
    {
        return enemiesRandom;
    }

    public ControllerEnemyRandom GetEnemyRandomControllerXL()
    {
        return enemyRandomXL;
    }

    public float GetSpeedTotalInc()
    {
        return speedTotalInc;
    }

    public float GetSizeLaneX()
    {
        return sizeLaneX;
    }

    /// <summary>
    /// The lanes are symmetric around x = 0: with a sizeLaneX of 2 the left lane sits at -2 and the
    /// right at 2.
    /// </summary>
    public float GetLeftLaneX()
    {
        return -sizeLaneX;
    }

    public float GetRightLaneX()
    {
        return sizeLaneX;
    }
}
