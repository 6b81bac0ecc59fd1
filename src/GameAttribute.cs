/*
 * Holds the state of one run: speed, the distance that serves as score, coins, bills, lives and
 * the side-hit bar with its recovery timers, plus the pause and play flags. Init resets everything
 * and starts a coroutine that counts down the side-hit timers while the game plays unpaused and
 * gives speed back once; Reset stops it along with the other coroutines. Pause and Resume freeze
 * and restore the animations of the player and enemies and the music. ScoreAdd turns points into
 * distance through the active multipliers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameAttribute : MonoBehaviour
{

    public delegate void PauseStateChangedEventHandler();
    public event PauseStateChangedEventHandler OnPauseStateChanged;

    public float starterSpeed = 5;
    public float starterLife = 1;
    public float starterSideHit = 1;
    public float sideHitMax = 2;                //top limit of sidehits
    public float starterSideHitCounterReset = 20;  //time after the last sidehit for the sidehit to reset
    public float starterSideHitCounterSlow = 5;    //time after the last sidehit for the speed to reset
    [HideInInspector]
    public float starterFirstSideHitCounterReset;  //time after the last sidehit for the FIRST sidehit to reset

    /// <summary>
    /// Current speed: reset to starterSpeed, raised by the side-hit countdown and lowered by
    /// SlowSpeedTutorial.
    /// </summary>
    public float speed = 5;
    /// <summary>
    /// distance also holds the score: ScoreAdd adds multiplied points to it, kept below scoreMax.
    /// </summary>
    [HideInInspector]
    public float distance;          //distance counter
    [HideInInspector]
    public int coin;
    [HideInInspector]
    public int bill;
    [HideInInspector]
    public float life = 3;          //x times the player can crash before finishing the game, 2 side hits bar
    [HideInInspector]
    public float sideHit = 2;      //current sideHit counter 
    [HideInInspector]
    public float sideHitCounterReset = 20;  //stores starterSideHitCounterReset value
    [HideInInspector]
    public float sideHitCounterSlow = 5;    //stores starterSideHitCounterSlow

    [HideInInspector]
    public bool isPlaying;              //to check if is playing

    [HideInInspector]
    public bool pause;                  //to check if is paused
    [HideInInspector]
    public bool suspended;              //to check is AppEventHandler.OnApplicationPause has been already called once

    [HideInInspector]
    public bool ageless;                 //if the player can crash without losing life

    [HideInInspector]
    public bool deleyDetect;             //To better detect the ending of the goEnd
    /// <summary>
    /// ScoreAdd applies this only while the player's multiply effect is active.
    /// </summary>
    [HideInInspector]
    public float multiplyValue;          //this value is to increase the distance when the player gets a coin
    [HideInInspector]
    public int saveMeCount;

    [HideInInspector]
    public bool firstTimeHitCounter;     //If it is the first time to start the counter

    /// <summary>
    /// Guards the speed bonus, so UpdateSideHitCounter adds restoreSpeed at most once per
    /// countdown.
    /// </summary>
    private bool speedRestored;

    public static GameAttribute gameAttribute;

    /// <summary>
    /// Returns the instance set in Awake, or finds it on the GameSingleton object if Awake has not
    /// run yet.
    /// </summary>
    public static GameAttribute Instance
    {
        get
        {
            if (gameAttribute == null)
            {
                gameAttribute = GameObject.Find("GameSingleton").GetComponent<GameAttribute>();
            }
            return gameAttribute;
        }
    }

    void Awake()
    {
        gameAttribute = this;
    }

    // Use this for initialization
    void Start()
    {
        // The first side-hit window is half the normal one, e.g. 20 seconds gives 10.
        starterFirstSideHitCounterReset = starterSideHitCounterReset / 2;
    }

    /// <summary>
    /// ResetAttributes comes before StartSideHitCounter because it sets isPlaying, without which
    /// the countdown does not tick.
    /// </summary>
    public void Init()
    {
        //Missions
        Missions.instance.SetMissionGroupRace(Missions.instance.GetMissionGroup());
        GUIController.instance.UpdateInfoMissions(false);


        PatternSystem.instance.ResetCounters();
        ResetAttributes();
        StartSideHitCounter(0.0f, true);
    }

    public void ActiveShakeCamera()
    {
        CameraFollow.instace.ActiveShake();
    }

    public void StartSideHitCounter(float restoreSpeed, bool firstTime)
    {
        firstTimeHitCounter = firstTime;
        // Each call starts the enemy follow routine and a new countdown on this component, so
        // StopAllCoroutines in Reset ends both.
        StartCoroutine(GameController.Instance.GetEnemyFollowController().Run());
        // In the tutorial the reset window equals the slow window; otherwise the first start uses
        // the halved window.
        if (GameController.Instance.IsDoingTutorial())
        {
            sideHitCounterReset = sideHitCounterSlow;
        }
        else
        {
            if (firstTime)
            {
                sideHitCounterReset = starterFirstSideHitCounterReset;
            }
            else
            {
                sideHitCounterReset = starterSideHitCounterReset;
            }
        }
        sideHitCounterSlow = starterSideHitCounterSlow;

        StartCoroutine(UpdateSideHitCounter(restoreSpeed));
    }

    /// <summary>
    /// Runs while either timer is positive, life remains and the bar is not full. It only reads
    /// sideHit, so the loop ends early only when something such as RestoreSideHit refills the bar.
    /// With slow 5, reset 20 and restoreSpeed 2, speed rises by 2 after 5 seconds of unpaused play,
    /// and the loop ends 15 seconds later.
    /// </summary>
    private IEnumerator UpdateSideHitCounter(float restoreSpeed)
    {
        //To do only once per sidehit bar, faster when add
        speedRestored = false;

        while ((sideHitCounterReset > 0 || sideHitCounterSlow > 0) && life > 0 && !SideHitRestored())
        {
            if (!gameAttribute.pause && gameAttribute.isPlaying)
            {
                sideHitCounterReset -= Time.deltaTime;
                sideHitCounterSlow -= Time.deltaTime;
            }

            if (!speedRestored && sideHitCounterSlow <= 0)
            {
                speed += restoreSpeed;
                speedRestored = true;
            }

            // Time.deltaTime is 0 while timeScale is 0, so the timers stand still then.
            if (Time.timeScale == 0)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return 0;
            }
        }

        // The enemy that follows the player is stopped however the loop ends.
        GameController.Instance.GetEnemyFollowController().Stop();

        // If the loop ended because the bar was refilled before the slow timer ran out, the speed
        // bonus is still given here.
        if (SideHitRestored() && !speedRestored)
        {
            speed += restoreSpeed;
            speedRestored = true;
        }
    }

    public void RestoreSideHit()
    {
        sideHit = sideHitMax;
    }

    public bool SideHitRestored()
    {
        // The exact float comparison holds after RestoreSideHit, which assigns sideHitMax itself.
        return sideHit == sideHitMax;
    }

    public bool SideHitSpeedRestored()
    {
        return speedRestored;
    }

    public bool StarterFirstSideHitDone()
    {
        // True once the race time passes the halved first window.
        return GameController.Instance.raceTime > starterFirstSideHitCounterReset;
    }

    /// <summary>
    /// Sets animation speed 0 on the player and on every enemy controller and pauses the nitro
    /// particles; the pause flag also stops the side-hit timers.
    /// </summary>
    public void Pause()
    {
        //Players
        GameController.Instance.GetPlayerController().Animation(0);
        GameController.Instance.GetPlayerController().particles.PauseNitro();
        //Enemies
        GameController.Instance.GetEnemyFollowController().Animation(0);

        foreach (ControllerEnemyRandom enemyRand in GameController.Instance.GetEnemyRandomController())
        {
            enemyRand.Animation(0);
        }

        GameController.Instance.GetEnemyRandomControllerXL().Animation(0);

        //Music
        SoundManager.Instance.PlayPauseMusic();

        //Timer
        pause = true;
    }

    /// <summary>
    /// Restores each animation to the speed that its own controller reports, not to one shared
    /// value.
    /// </summary>
    public void Resume()
    {
        //Players
        GameController.Instance.GetPlayerController().Animation(GameController.Instance.GetPlayerController().GetAnimationSpeed());
        GameController.Instance.GetPlayerController().particles.ResumeNitro();
        //Enemies
        GameController.Instance.GetEnemyFollowController().Animation(GameController.Instance.GetEnemyFollowController().GetAnimationSpeed());
        foreach (ControllerEnemyRandom enemyRand in GameController.Instance.GetEnemyRandomController())
        {
            enemyRand.Animation(enemyRand.GetAnimationSpeed());
        }
        GameController.Instance.GetEnemyRandomControllerXL().Animation(GameController.Instance.GetEnemyRandomControllerXL().GetAnimationSpeed());
        //Music
        SoundManager.Instance.StopPauseMusic();

        //Timer
        pause = false;
    }

    /// <summary>
    /// Clears the scene pieces, camera and controllers and ends the full multiply effect. It then
    /// stops every coroutine started by this component, including the side-hit countdown and the
    /// enemy follow routine.
    /// </summary>
    public void Reset()
    {
        PatternSystem.instance.ResetCounters();
        ResetSceneElements();

        if (CameraFollow.instace != null)
            CameraFollow.instace.Reset();

        ResetController();

        if (GameController.Instance.GetPlayerController() != null)
            GameController.Instance.GetPlayerController().EndFullMultiply();

        StopAllCoroutines();
    }

    /// <summary>
    /// Full reset for a new run; isPlaying is set true here, so the countdown begins ticking.
    /// </summary>
    public void ResetAttributes()
    {
        speed = starterSpeed;
        distance = 0;
        coin = 0;
        bill = 0;
        life = starterLife;
        saveMeCount = 0;
        sideHit = starterSideHit;
        sideHitCounterReset = starterSideHitCounterReset;
        sideHitCounterSlow = starterSideHitCounterSlow;
        pause = false;
        suspended = false;
        deleyDetect = false;
        ageless = false;
        isPlaying = true;

        Missions.instance.ResetMissionAttributes();
    }

    /// <summary>
    /// Keeps distance, coins, bills, speed and saveMeCount. Only life and the side-hit bar are
    /// restored, and the countdown restarts with the first-time window.
    /// </summary>
    public void ResetAttributesSaveMe()
    {
        life = starterLife;
        sideHit = starterSideHit;
        StartSideHitCounter(0.0f, true);
        pause = false;
        suspended = false;
        deleyDetect = false;
        ageless = false;
        isPlaying = true;

        PatternSystem.instance.ResetCountersSaveMe();
    }

    public void ResetSceneElements()
    {
        //Removes all pieces from the Scene for skinPieces
        PatternSystem.instance.Reseted();
    }

    public void ResetController()
    {
        if (GameController.Instance.GetPlayerController() != null)
        {
            GameController.Instance.GetPlayerController().Reset();
            GameController.Instance.GetPlayerController().timeJump = 0;
            GameController.Instance.GetPlayerController().timeMagnet = 0;
            GameController.Instance.GetPlayerController().timeMultiply = 0;
            GameController.Instance.GetPlayerController().timeSprint = 0;
            GameController.Instance.GetPlayerController().timeImpulse = 0;

            GameController.Instance.GetPlayerController().DisablePhysics();
            GameController.Instance.GetPlayerController().particles.DisableAll();
        }

        if (GameController.Instance.GetEnemyFollowController() != null)
        {
            GameController.Instance.GetEnemyFollowController().Reset();
            GameController.Instance.GetEnemyFollowController().DisablePhysics();
        }

        SoundManager.Instance.FadeOut("Nitro", 0.5f);
    }

    public float GetSpeedWithoutEffects()
    {
        // Base speed plus the total increase, capped: starter 5 with an increase of 3 and speedMax
        // 7 gives 7.
        float speed = starterSpeed + GameController.Instance.GetSpeedTotalInc();
        if (speed > GameController.Instance.speedMax) speed = GameController.Instance.speedMax;

        return speed;
    }

    public void ScoreAdd(float addScore, string text)
    {
        // No score is given during the tutorial.
        if (!GameController.Instance.IsDoingTutorial()) 
        {
			// The multipliers stack: a mission reward of 2 and an active multiply of 1.5 turn 10
			// points into 30.
			float scoreMultiplier = Missions.instance.GetScoreMultiplyReward(); //missionVSScoreMultiplier
            
            if (GameController.Instance.GetPlayerController().IsMultiplyActive())
            {
                scoreMultiplier *= multiplyValue;
            }

            if (GameController.Instance.GetPlayerController().IsFullMultiplyActive()) 
            {
                scoreMultiplier *= GameController.Instance.fullMultiplyValue;
            }

            // The amount is appended directly to the label text, e.g. 30.
            text = text + "" + addScore*scoreMultiplier;
            float score = addScore*scoreMultiplier;

            // A gain that would reach scoreMax is dropped whole, not clamped: with distance 995,
            // scoreMax 1000 and a score of 10, nothing is added.
            if (distance + score < GameController.Instance.scoreMax)
            {
                distance += score;
                Missions.instance.AddDistance(score); //missionVSScoreValue
                GUIController.instance.TextAdd(text , false);
            }
        }
    }

    public void SlowSpeedTutorial()
    {
        float min = 0.0f;
        float moveInt = 0.5f;
        
        // Lowers speed by 0.5 per call, never below 0: 0.3 becomes 0.
        if (speed - moveInt > min)
            speed -= moveInt;
        else
            speed = min;
    }

    public void NormalSpeedTutorial()
    {
        speed = starterSpeed;
    }
}
