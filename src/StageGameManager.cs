/*
 * Runs one stage of a spline-riding game in a Unity scene: it builds the first track chunk, shows
 * score and combo popups, tracks how far the player has descended, and handles game over, the
 * rewarded-video continue, the win, and retry. Awake sets the singleton, loads currency and stage,
 * and generates difficulty. Start then builds the first chunk and records the popup start
 * positions that SetScore and SkipBonus later tween from. Update counts frames after setup, so
 * StartGame is ignored for the first few frames, and counts down framesSinceContinue, which blocks
 * Retry right after a continue. EndGame and MakeWin share hasCalledAnalytics, so games played, the
 * analytics event and round end are reported once per scene load.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using UnityEngine.UI;
using UnityEngine.Video;
using DG.Tweening;
using Dreamteck.Splines;
using VoodooSauceClasses;

public class StageGameManager : MonoBehaviour
{


    public GameObject continueOverlay;
    public GameObject tutorial;
    public GameObject splineChunk;
    public GameObject splinePerfect;
    public Text scoreText;
    public Image deathOverlay;
    public GameObject gameOverPopup;
    public Text gameOverScoreText;
    public Text bestScoreText;
    public GameObject player;
   

    public Text scorePopupText;
    public Text perfectPopupText;
    public Text completedPercentText;
    public float score;
    private bool hasStarted;
    /// <summary>
    /// World position of the newest chunk's last spline point; rewritten each time a chunk is built
    /// in Start or MakeChunkBatched.
    /// </summary>
    private Vector3 chunkEndPoint;

    /// <summary>
    /// Newest chunk; MakeChunkBatched continues the track from its last two points.
    /// </summary>
    private StageSplineController lastChunk;

    public float baseSpeedIncrease = 20f;
    /// <summary>
    /// Assigned in Awake with no check for an existing manager, so the most recently awakened one
    /// is the one reachable here.
    /// </summary>
    public static StageGameManager instance = null;
    public GameObject removeAdsButton;

    public SkinMatController matController;
    /// <summary>
    /// Adds straight to score with no popup and no change to combo.
    /// </summary>
    public void AddPoints (int points)
    {
        score += points;   
    }

    /// <summary>
    /// Captured in Start; every popup is snapped back here before rising 25 units, so repeated
    /// popups do not drift upward.
    /// </summary>
    Vector3 scorePopupStartPos;
    Vector3 perfectPopupStartPos;

    private Sequence scoreSeq;
    private Sequence perfectSeq;

    /// <summary>
    /// Defaults to 1 and is replaced in Awake by the saved stage; MakeWin saves this plus one.
    /// </summary>
    private int stage = 1;

    /// <summary>
    /// Runs before Start, so the static spline list is cleared before the first chunk of this scene
    /// is built.
    /// </summary>
    private void Awake()
    {
        instance = this;
        StageSplineController.ResetSplineList();
        Currency = DataManager.GetCurrency();
        GameManager.Currency = DataManager.GetCurrency();
        currencyDisplayText = currencyDisplay.gameObject.GetComponent<Text>();
        if(!ABTestManager.TestingCurrency)
        {
            currencyDisplay.gameObject.SetActive(false);
        }
        MaterialController.newGame = true;
        progressBar.value = 0f;
        stage = DataManager.GetStage();
        StageDataGenerator.GenerateDifficulty(stage);
    }

    /// <summary>
    /// perfectStrings is indexed by combo-1 and skipStrings by s-1, both capped at the last index;
    /// a combo of 4 picks the fourth key.
    /// </summary>
    private string[] perfectStrings = new string[] { "nice", "cool", "awesome", "amazing" };
    private string[] skipStrings = new string[] { "nice_skip", "cool_skip", "awesome_skip", "amazing_skip" };

    public int GetCombo()
    {
        return combo;
    }

    /// <summary>
    /// Only acts while the scoring test is on. s is clamped to 1..4, so s=7 adds 4 to score, shows
    /// "+4" and uses skipStrings[3]. The scoreText value set here is overwritten by Update with the
    /// total score on the next frame.
    /// </summary>
    public void SkipBonus(int s)
	{
        if (!ABTestManager.TestingScoring)
        {
            return;
        }

        s = Mathf.Clamp(s, 1, 4);
		score += s;
        scoreText.text = s.ToString();
		// Running sequences are killed before the restart so two tweens do not drive the same
		// transform; the scale reset that follows undoes a punch stopped midway.
		if (scoreSeq != null) {
			scoreSeq.Kill();
		}
		if (perfectSeq != null) {
			perfectSeq.Kill ();
		}

		scorePopupText.transform.localScale = Vector3.one;
		perfectPopupText.transform.localScale = Vector3.one;
		
		scorePopupText.gameObject.SetActive(true);
		perfectPopupText.gameObject.SetActive(true);
		scorePopupText.text = "+" + s.ToString();
		perfectPopupText.text = LocalizationManager.instance.GetLocalizedValue (skipStrings [Mathf.Min (skipStrings.Length - 1, s-1)]);


		scorePopupText.transform.position = scorePopupStartPos;
		perfectPopupText.transform.position = perfectPopupStartPos;
		scorePopupText.color = new Color (scorePopupText.color.r, scorePopupText.color.g, scorePopupText.color.b, 1f);
		perfectPopupText.color = new Color (perfectPopupText.color.r, perfectPopupText.color.g, perfectPopupText.color.b, 1f);


		// Each popup punches for 0.25s, rises 25 units over 0.5s and fades over 0.25s, then hides
		// itself, one second in all.
		scoreSeq = DOTween.Sequence ();
		scoreSeq.Append (scorePopupText.transform.DOPunchScale (Vector3.one * 1.25f, 0.25f));

		scoreSeq.Append (scorePopupText.transform.DOMove (scorePopupStartPos + Vector3.up*25f, 0.5f));
		scoreSeq.Append (scorePopupText.DOFade (0f, 0.25f));
		scoreSeq.OnComplete (() => {
			scorePopupText.gameObject.SetActive (false);
		}
		);
		perfectSeq = DOTween.Sequence ();
		perfectSeq.Append (perfectPopupText.transform.DOPunchScale (Vector3.one * 1.25f, 0.25f));

		perfectSeq.Append (perfectPopupText.transform.DOMove (perfectPopupStartPos + Vector3.up*25f, 0.5f));
		perfectSeq.Append (perfectPopupText.DOFade (0f, 0.25f));
		perfectSeq.OnComplete (() => {
			perfectPopupText.gameObject.SetActive (false);
		}
		);
	}

    public void UpdateSkins()
    {
        player.GetComponent<StagePlayerController>().UpdateSkin();
        StageSplineController.RefreshRoadSkin();
        StageSplineController.RefreshCheckpoints();
    }

    public void RefreshRemoveAdsButton()
    {
        if (VoodooSauce.IsPremium())
        {
            removeAdsButton.SetActive(false);
            print("is premium");
        }
        else
        {
            removeAdsButton.SetActive(true);
            print("is NOT premium");
        }
    }

   

    int combo = 0;

    /// <summary>
    /// combo counts consecutive perfects up to 4 and resets on any non-perfect, whether or not the
    /// scoring test is on. With the test on, score grows by s + combo; for example the third
    /// perfect in a row with s=1 sets combo to 3, adds 4, shows "+4" and uses perfectStrings[2].
    /// Without the test, score is simply replaced by s.
    /// </summary>
    public void SetScore(int s, bool perfect = false)
    {


        if (perfect) {
			if (combo < 4) {
				combo ++;
			}
		} else
        {
            combo = 0;
        }

        if (!ABTestManager.TestingScoring)
        {
            score = s;
        }
        else
        {
            score += s + combo;

            scorePopupText.transform.localScale = Vector3.one;
            perfectPopupText.transform.localScale = Vector3.one;

            // Checkpoint.bonusOffset accumulates every combo bonus handed out; Start resets it to
            // 0.
            Checkpoint.bonusOffset += combo;
            if (combo > 0)
            {

                if (scoreSeq != null)
                {
                    scoreSeq.Kill();
                }
                if (perfectSeq != null)
                {
                    perfectSeq.Kill();
                }
                scorePopupText.gameObject.SetActive(true);
                perfectPopupText.gameObject.SetActive(true);
                // The popup always shows 1 + combo, whatever s was passed.
                scorePopupText.text = "+" + (1 + combo).ToString();
                perfectPopupText.text = LocalizationManager.instance.GetLocalizedValue(perfectStrings[Mathf.Min(perfectStrings.Length - 1, combo - 1)]);

                scorePopupText.transform.position = scorePopupStartPos;
                perfectPopupText.transform.position = perfectPopupStartPos;
                scorePopupText.color = new Color(scorePopupText.color.r, scorePopupText.color.g, scorePopupText.color.b, 1f);
                perfectPopupText.color = new Color(perfectPopupText.color.r, perfectPopupText.color.g, perfectPopupText.color.b, 1f);


                scoreSeq = DOTween.Sequence();
                scoreSeq.Append(scorePopupText.transform.DOPunchScale(Vector3.one * 1.25f, 0.25f));

                scoreSeq.Append(scorePopupText.transform.DOMove(scorePopupStartPos + Vector3.up * 25f, 0.5f));
                scoreSeq.Append(scorePopupText.DOFade(0f, 0.25f));
                scoreSeq.OnComplete(() =>
                {
                    scorePopupText.gameObject.SetActive(false);
                }
                );
                perfectSeq = DOTween.Sequence();
                perfectSeq.Append(perfectPopupText.transform.DOPunchScale(Vector3.one * 1.25f, 0.25f));

                perfectSeq.Append(perfectPopupText.transform.DOMove(perfectPopupStartPos + Vector3.up * 25f, 0.5f));
                perfectSeq.Append(perfectPopupText.DOFade(0f, 0.25f));
                perfectSeq.OnComplete(() =>
                {
                    perfectPopupText.gameObject.SetActive(false);
                }
                );

            }
            else
            {

                // On a non-perfect only the score popup is replayed, with a fixed "+1" and a
                // longer 0.5s punch; the perfect popup is left to finish its own sequence.
                if (scoreSeq != null)
                {
                    scoreSeq.Kill();
                }

                scorePopupText.transform.position = scorePopupStartPos;
                scorePopupText.color = new Color(scorePopupText.color.r, scorePopupText.color.g, scorePopupText.color.b, 1f);

                scoreSeq = DOTween.Sequence();
                scorePopupText.gameObject.SetActive(true);
                scorePopupText.text = "+1";
                scoreSeq.Append(scorePopupText.transform.DOPunchScale(Vector3.one * 1.25f, 0.5f));
                scoreSeq.Append(scorePopupText.transform.DOMove(scorePopupStartPos + Vector3.up * 25f, 0.5f));
                scoreSeq.Append(scorePopupText.DOFade(0f, 0.25f));
                scoreSeq.OnComplete(() =>
                {
                    scorePopupText.gameObject.SetActive(false);
                }
                );
            }
        }


    }
    int progressNum = 0;
    public Slider progressBar;
    public GameObject winPopup;
    /// <summary>
    /// The time scale is reset to 1 on every scene load. The first chunk runs from (0,-2,0) to
    /// (0,-6,25) with up normals and no gap.
    /// </summary>
    void Start ()
    {
       
  


        ChallengeManager.BeginRound();
        Application.targetFrameRate = 60;
        Time.timeScale = 1f;
        UpdateSkins();
        StageSplineController.Reset();
        Checkpoint.bonusOffset = 0;
        winPopup.SetActive(false);
		GameObject go = Instantiate (splineChunk);
		StageSplineController chunk = go.GetComponent<StageSplineController> ();
		//first spline controller sits on the ground
		Vector3 startPoints = Vector3.zero + Vector3.down*2f;

		Vector3 endPoints = 25f * Vector3.forward + Vector3.down * 6f;
		chunk.InitializePoints (startPoints, endPoints, Vector3.up, Vector3.up, false);
		lastChunk = chunk;
   
        // The bar runs from 0 to -goalY and its value is the negated player height, so moving down
        // fills it.
        progressBar.maxValue = -chunk.goalY;
        progressBar.minValue = 0f;
        progressBar.value = - StagePlayerController.instance.transform.position.y;
		//set end of next chunk to prevent my on the fly generation from becoming a memory hog
		chunkEndPoint = lastChunk.sc.GetPoint (lastChunk.sc.pointCount-1, Dreamteck.Splines.SplineComputer.Space.World).position;
		startY = player.transform.position.y;
        gameOverPopup.SetActive(false);
        print("start");
		startTime = Time.time;
        tutorial.SetActive(true);
     

        scorePopupText.gameObject.SetActive(false);
        perfectPopupText.gameObject.SetActive(false);
        scorePopupStartPos = scorePopupText.transform.position;
		perfectPopupStartPos = perfectPopupText.transform.position;
        // Starts the Update frame counter; StartGame is accepted only once it reaches 5.
        frameCountAfterSetup = 1;
        RefreshRemoveAdsButton();
        print("games played: " + DataManager.GetGamesPlayed());
		VoodooSauce.ShowCrossPromo();
        currentStageNum.text = stage.ToString();
        nextStageNum.text = (stage + 1).ToString();
    }

    public void StartFeverMode()
    {
        StagePlayerController.instance.SetBoost(true);
    }

    public void EndFeverMode()
    {
        StagePlayerController.instance.SetBoost(false);
    }

    float startTime;
    float startY;
    public float deathPercent = 0f;

    /// <summary>
    /// A continue is offered only when the player can be moved back to a safe location, a rewarded
    /// video is ready, and no continue was used this scene; otherwise the game ends at once. The
    /// safe-location call comes first in the condition, so it runs on every game over.
    /// </summary>
    public void MakeGameOver ()
    {
        if (StagePlayerController.instance.ValidateAndMoveToLastSafeLocation() && VoodooSauce.IsRewardedVideoAvailable() && !hasContinued)
        {
            continuePrompt.SetActive(true);
            gameOverPopup.SetActive(true);
            gameOverScoreText.text = ((int)score).ToString();                    
        }
        else
        {
            continuePrompt.SetActive(false);
            EndGame();         
        }

        // The percentage is floored and capped at 99, so a normalized value of 0.996 shows 99, and
        // a game over never shows 100.
        completedPercentText.text = GetTranslatedDescription("x_completed", Mathf.Min(99,Mathf.FloorToInt(progressBar.normalizedValue*100f)));
		VoodooSauce.ShowCrossPromo ();

	}

    /// <summary>
    /// Every capital X in the localized text is replaced by the number, and an empty ID returns
    /// empty without a lookup.
    /// </summary>
    private string GetTranslatedDescription(string descriptionID, int replaceValue)
    {
        if (descriptionID == string.Empty)
            return string.Empty;

        string localized = LocalizationManager.instance.GetLocalizedValue(descriptionID);
        string replaced = localized.Replace("X", replaceValue.ToString());

        return replaced;
    }

    /// <summary>
    /// Only a fully watched video revives. The popup is hidden, the continue overlay is shown, and
    /// deathPercent is set to 0, which Update applies as the death overlay's alpha.
    /// </summary>
    void RVCallback(bool completed)
    {
        print("rvcallback: " + completed);
        if (completed)
        {
            VoodooSauce.HideCrossPromo();
            continueOverlay.SetActive(true);
            gameOverPopup.SetActive(false);
            deathPercent = 0f;
            ChallengeManager.Revived();
        }
    }

    /// <summary>
    /// The interstitial call is followed immediately by the scene reload; the reload reads the
    /// stage that MakeWin advanced.
    /// </summary>
    public void ContinueWin()
    {
        print("Skip ad info- Num session: " + DataManager.GetSessions() + " , time: " + Time.time);
        VoodooSauce.ShowInterstitial(InterstitialCompleteCallback, false);
        SceneManager.LoadScene("StagesPlayScene");
    }

    bool hasContinued = false;
    /// <summary>
    /// hasContinued is set before the ad result arrives, so even a skipped video uses up the one
    /// continue. The 90-frame block stops Retry for about 1.5 seconds at the 60 fps target.
    /// </summary>
    public void Continue()
    {
        if(disableContinueOption)
        {
            return;
        }
        VoodooSauce.ShowRewardedVideo(RVCallback);
        hasContinued = true;
        framesSinceContinue = 90;
    }

    int framesSinceContinue = -1;
	bool disableContinueOption = false;

    public GameObject continuePrompt;

    /// <summary>
    /// Setting disableContinueOption makes any later Continue call return without showing a video.
    /// </summary>
    public void ContinueSkipOrTimeout()
    {
		disableContinueOption = true;
        EndGame();
    }

    /// <summary>
    /// The popup is shown with a blank score. Currency is saved on every call, but the games-played
    /// count, analytics and EndRound(0) run only on the first call of EndGame or MakeWin.
    /// </summary>
    void EndGame()
    {
        gameOverPopup.SetActive(true);
        gameOverScoreText.text = " ";
        if (!hasCalledAnalytics)
        {
            DataManager.IncGamesPlayed();
            Analytics.CustomEvent("GameOverStage", new Dictionary<string, object>
            {
                { "stage", (int)score },
                { "time", Time.time - startTime }
            });
            print("Reported score and ended game");
            VoodooSauce.OnGameFinished(score);
            ChallengeManager.EndRound(0);
        }
        hasCalledAnalytics = true;
        DataManager.SetCurrency(GameManager.Currency);
    }


    bool hasCalledAnalytics = false;
    void InterstitialCompleteCallback()
    {
        print("ad callback");
    }

    public void Leaderboard()
    {
        Social.ShowLeaderboardUI();
    }

    void ReportScoreCallback(bool success)
    {
        if (success)
        {
            print("score submission sucessfull");
        }
        else
        {
            print("score submission failed");
        }
    }

    /// <summary>
    /// Ignored while the post-continue countdown is positive. EndGame runs first if it has not yet
    /// run, so abandoning a game still counts it before the scene reloads.
    /// </summary>
    public void Retry()
    {
        if(framesSinceContinue > 0)
        {
            return;
        }
        if (!hasCalledAnalytics)
        {
            EndGame();
        }
        print("Skip ad info- Num session: " + DataManager.GetSessions() + " , time: " + Time.time);
		VoodooSauce.ShowInterstitial(InterstitialCompleteCallback, false);
        SceneManager.LoadScene("StagesPlayScene");
    }

    /// <summary>
    /// Taps are ignored until four Update frames have passed since Start. With the currency test
    /// on, the currency display slides to y -9 over 0.5s.
    /// </summary>
    public void StartGame()
    {
        if(frameCountAfterSetup < 5)
        {
            return;
        }
        VoodooSauce.HideCrossPromo();
        hasStarted = true;
        player.GetComponent<StagePlayerController>().StartGame();
        tutorial.SetActive(false);
        if (ABTestManager.TestingCurrency)
        {
            currencyDisplay.DOAnchorPosY(-9f,0.5f);
        }
        VoodooSauce.OnGameStarted();
    }

    /// <summary>
    /// Resumes after a revive without the frame gate and without reporting a new game start.
    /// </summary>
    public void ContinueGame()
    {
        hasStarted = true;
        player.GetComponent<StagePlayerController>().StartGame();
        continueOverlay.SetActive(false);
    }

    private const int askRateGameNum = 18;
    int frameCountAfterSetup = 0;
    public GameObject EndGameLoadSpinner;
    public GameObject EndGameText;
    public GameObject StartGameLoadSpinner;
    public GameObject StartGameText;
    // Update is called once per frame
    void Update()
    {

        // The counter stays 0 until Start sets it to 1, then climbs to 50 and stops there.
        if(frameCountAfterSetup >= 1 && frameCountAfterSetup < 50)
        {
            frameCountAfterSetup++;
        }
        // From frame 5 on, the loading spinner is swapped for the start text every frame.
        if(frameCountAfterSetup >= 5)
        {
            StartGameLoadSpinner.SetActive(false);
            StartGameText.SetActive(true);
        }
        // Settles at -1 once the continue countdown runs out.
        if(framesSinceContinue >= 0)
        {
            framesSinceContinue--;
        }
        // F0 rounds the float score to a whole number for display.
        scoreText.text = score.ToString("F0");
        deathOverlay.color = new Color(deathOverlay.color.r, deathOverlay.color.g, deathOverlay.color.b, deathPercent);

         if (ABTestManager.TestingCurrency)
        {
            currencyDisplayText.text = GameManager.Currency.ToString();
        }

        	// The bar updates only while the player is alive, so it holds the death height that
        	// MakeGameOver turns into a percentage.
        	if(StagePlayerController.instance.IsPlayerAlive())
		    {
	        	progressBar.value = -StagePlayerController.instance.transform.position.y;
		 }




    }

    /// <summary>
    /// Reports the same analytics as EndGame but ends the round with 1. It saves stage+1 outside
    /// the guard, so repeated calls write the same next stage.
    /// </summary>
    public void MakeWin()
    {
        //set currency, no end game ad
        winPopup.SetActive(true);
        if (!hasCalledAnalytics)
        {
            DataManager.IncGamesPlayed();
            Analytics.CustomEvent("GameOverStage", new Dictionary<string, object>
            {
                { "stage", (int)score },
                { "time", Time.time - startTime }
            });
            print("Reported score and ended game");
            VoodooSauce.OnGameFinished(score);
            ChallengeManager.EndRound(1);
        }
        hasCalledAnalytics = true;
        DataManager.SetCurrency(GameManager.Currency);

        DataManager.SetStage(stage + 1);
    }

    /// <summary>
    /// The new chunk starts at the previous chunk's second-to-last point and passes its last point
    /// and both normals, so the track continues smoothly; the previous chunk needs at least two
    /// points. isGap alternates, so the first chunk built here has no gap, the next has one, and so
    /// on.
    /// </summary>
    private void MakeChunkBatched()
    {
        GameObject go = Instantiate (splineChunk);
        StageSplineController chunk = go.GetComponent<StageSplineController> ();
        int c = lastChunk.sc.pointCount;
        SplinePoint[] splinePoints = lastChunk.sc.GetPoints (Dreamteck.Splines.SplineComputer.Space.World);
        chunk.InitializePoints (splinePoints [c - 2].position, splinePoints [c - 1].position,splinePoints[c-2].normal, splinePoints [c - 1].normal, isGap);
        lastChunk = chunk;
        chunkEndPoint = lastChunk.sc.GetPoint (lastChunk.sc.pointCount - 1, Dreamteck.Splines.SplineComputer.Space.World).position;
        isGap = !isGap;
    }

    public RectTransform currencyDisplay;
    Text currencyDisplayText = null;
    public Text currentStageNum;
    public Text nextStageNum;

    public static int Currency;

    /// <summary>
    /// Pickups go into GameManager.Currency, which Update displays during the currency test and
    /// EndGame and MakeWin save.
    /// </summary>
    public void AddCurrencyPickup(int amt)
    {
        GameManager.Currency += amt;
    }
    private bool isGap = false;
}
