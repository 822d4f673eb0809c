/*
 * Runs one level play session. Start reads the current level from LevelManager, marks it played,
 * shows its localized title and description, and either builds its prefab and applies the road and
 * goal materials or, when IsTesting, spawns TestLevel. IncCoins and IncSkips raise counters shown
 * against the level's targetValue; MakeWin checks the condition for the level type and either
 * shows the win popup and records completion or falls through to MakeGameOver. StartGame is
 * ignored until a few frames after setup, and on race levels it also starts the opponent's spline
 * follower.
 */
using DG.Tweening;
using Dreamteck.Splines;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelsGameManager : MonoBehaviour
{
    public Image loadingOverlay, deathOverlay;

    public GameObject gameOverPopup;
    public GameObject winPopup, tutorial;

    public Text levelText, descriptionText, scoreText;

    public float baseSpeedIncrease = 20f;

    private Text actualText;

    public GameObject player;

    public SkinMatController matController;

    public CameraFloater floater;

    bool hasStarted; //has started game by pressing correct button

    private float startTime;

    private float startY;

    /// <summary>
    /// Set by other code; Update copies it into the death overlay's alpha every frame, so 0 is
    /// clear and 1 is opaque.
    /// </summary>
    public float deathPercent = 0;

    public static LevelsGameManager instance;

    /// <summary>
    /// 0 before Start, 1 right after it, then raised by Update up to 50; StartGame waits for 5.
    /// </summary>
    int frameCountAfterSetup = 0;

    public bool IsTesting;

    public GameObject TestLevel;

    private int coins;

    private int targetCoins;

    private int skips;

    private int targetSkips;

    private string coinsTranslation = "cubes";

    private string skipsTranslation = "skips";

    public float multiplier = 1f;

    SplineFollower sf;

    LevelType levelType;

    private bool opponentFinished;

    void Awake()
    {
        instance = this;
    }

    public void UpdateSkins()
    {
        player.GetComponent<LevelsPlayerController>().UpdateSkin();
    }

    void Start()
    {     
        Application.targetFrameRate = 60;
        Time.timeScale = 1f;
        Level level = LevelManager.instance.GetCurrentLevel();

        levelType = level.levelType;

        string localized = LocalizationManager.instance.GetLocalizedValue("level_x");

        // For example the level named "3" has each X in the localized "level_x" text replaced by
        // "3".
        string newText = localized.Replace("X", level.name);

        levelText.text = newText;

        descriptionText.text = level.description;

        // The level is marked played and saved before its prefab is built, so its new badge is
        // already gone the next time the menu is shown.
        LevelManager.instance.PlayLevel(level.id);

        if (!IsTesting)
        {       
            UpdateSkins();

            GameObject prefab = LevelManager.instance.GetCurrentLevel().GetLevelPrefab();
            // This local named instance hides the static instance field for the rest of the block.
            GameObject instance = Instantiate(prefab);

            floater.SetDownRot(LevelManager.instance.GetCurrentLevel().cameraAngle);

            player.GetComponent<LevelsPlayerController>().doRotates = LevelManager.instance.GetCurrentLevel().doRotates;

            // On race levels the opponent's follower waits until StartGame, and reaching its
            // spline end sets opponentFinished through OnEndSplineReached.
            if(levelType == LevelType.Race && instance != null)
            {
                sf = instance.GetComponentInChildren<SplineFollower>();

                sf.autoFollow = false;

                sf.onEndReached += OnEndSplineReached;
            }

            //do not color the tutorial level
            if(level.name != "5")
            {
                // Every spline mesh gets the current road material; for a non-premium road,
                // reading renderer.material gives that renderer its own copy, which is then tinted
                // red.
                Material material = ChallengeManager.GetCurrentRoad();
                foreach (SplineComputer spline in instance.GetComponentsInChildren<SplineComputer>())
                {
                    spline.gameObject.GetComponent<MeshRenderer>().material = material;
                    if(!ChallengeManager.IsCurrentRoadPremium())
                    {
                        spline.gameObject.GetComponent<MeshRenderer>().material.color = new Color(1f, 0.08f, 0.08f);
                    }
                }
            }

            Material goalMat = ChallengeManager.GetCurrentGlass();

            // Only direct children of the level's root are checked for the LevelGoal tag.
            foreach (Transform t in instance.transform)
            {
                if (t.tag == "LevelGoal")
                {
                    t.gameObject.GetComponent<MeshRenderer>().material = goalMat;
                }
            }

        }
        else
        {
            if (TestLevel != null)
            {
                Instantiate(TestLevel);
            }
        }

        // Without a LocalizationManager the English defaults "cubes" and "skips" stay in use.
        if(LocalizationManager.instance != null)
        {
            coinsTranslation = LocalizationManager.instance.GetLocalizedValue("cubes");
            skipsTranslation = LocalizationManager.instance.GetLocalizedValue("skips");
        }

        startY = player.transform.position.y;

        gameOverPopup.SetActive(false);
        winPopup.SetActive(false);
        tutorial.SetActive(true);

        print("start");
        startTime = Time.time;

        frameCountAfterSetup = 1;

        // For example a coin level with targetValue 5 starts with the label "0/5 cubes".
        if(levelType == LevelType.Coins)
        {
            targetCoins = level.targetValue;
            scoreText.text = "0/" + targetCoins.ToString() + " " + coinsTranslation;
        }
        else if(levelType == LevelType.Skips)
        {
            targetSkips = level.targetValue;
            scoreText.text = "0/" + targetSkips.ToString() + " " + skipsTranslation;
        }
        else
        {
            scoreText.text = string.Empty;
        }
    }

    private void OnEndSplineReached()
    {
        opponentFinished = true;
    }

    public void IncCoins()
    {
        coins++;

        // Coins are counted on every level type, but the label only changes on coin levels.
        if (levelType != LevelType.Coins)
            return;

        scoreText.text = coins.ToString() + "/" + targetCoins.ToString() + " " + coinsTranslation;
    }

    public void IncSkips()
    {
        skips++;

        if (levelType != LevelType.Skips)
            return;

        // In testing the label is left as it is, but the score punch still plays.
        if (!IsTesting)
            scoreText.text = skips.ToString() + "/" + targetSkips.ToString() + " " + skipsTranslation;

        LevelsPlayerController.instance.PunchScoreText();
    }

    public void HideWinPopup()
    {
        winPopup.SetActive(false);
    }

    public void MakeGameOver()
    {
        gameOverPopup.SetActive(true);

        VoodooSauce.OnGameFinished(0f);
    }

    public void MakeWin()
    {
        // Falls short means loss, for example 4 of 5 cubes ends in MakeGameOver; on race levels
        // the player loses if the opponent reached its spline end first.
        if (levelType == LevelType.Coins && coins < targetCoins)
        {
            MakeGameOver();
            return;
        }

        if(levelType == LevelType.Skips && skips < targetSkips)
        {
            MakeGameOver();
            return;
        }

        if (levelType == LevelType.Race && opponentFinished)
        {
            MakeGameOver();
            return;
        }

        winPopup.SetActive(true);

        VoodooSauce.OnGameFinished(0f);

        // Completion is saved to the level's file before ChallengeManager ends the level.
        LevelManager.instance.CompleteCurrentLevel();

        ChallengeManager.EndLevel();
    }

    public void Retry()
    {
        // The interstitial is requested and the scene is reloaded at once, without waiting for the
        // ad callback.
        VoodooSauce.ShowInterstitial(InterstitialCompleteCallback, false);
        SceneManager.LoadScene("LevelPlayScene");
    }

    

    public void StartGame()
    {
        // With the counter starting at 1, StartGame is ignored for the first four Updates after
        // Start.
        if (frameCountAfterSetup < 5)
            return;

        hasStarted = true;
        player.GetComponent<LevelsPlayerController>().StartGame();

        tutorial.SetActive(false);

        if(levelType == LevelType.Race)
        {
            sf.autoFollow = true;
        }

        VoodooSauce.OnGameStarted();
    }

    public void Continue()
    {
        HideWinPopup();
        gameOverPopup.SetActive(false);
        VoodooSauce.ShowInterstitial(InterstitialCompleteCallback, false);
    }

    private void InterstitialCompleteCallback()
    {
        print("ad callback");
    }

    // Update is called once per frame
    void Update ()
    {
        //frame counting
        if(frameCountAfterSetup >=1 && frameCountAfterSetup < 50)
        {
            // Counting stops at 50, which is already past the threshold of 5 used by StartGame.
            frameCountAfterSetup++;
        }

        deathOverlay.color = new Color(deathOverlay.color.r, deathOverlay.color.g, deathOverlay.color.b, deathPercent);
	}
}
