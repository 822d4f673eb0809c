using Dreamteck.Splines;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Endless mode's game manager (PlayScene), the counterpart of StageGameManager: the road is made
/// on the fly, the score is the number of the last gate smashed, and the best score is kept.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    /// <summary>
    /// The coin balance shown by the skins menu and spent by ChallengeManager.
    /// </summary>
    public static int Currency;

    public GameObject continueOverlay;
    public GameObject tutorial;
    public GameObject splineChunk;
    public GameObject player;
    public GameObject gameOverPopup;
    public GameObject continuePrompt;
    public GameObject removeAdsButton;
    public GameObject StartGameLoadSpinner;
    public GameObject StartGameText;
    public Text scoreText;
    public Text gameOverScoreText;
    public Text bestScoreText;
    public Text currencyText;
    public Image deathOverlay;

    public int score;
    public float deathPercent = 0f;

    private SplineController lastChunk;
    private Vector3 chunkEndPoint;
    private bool isGap = false;
    private bool hasContinued = false;
    private bool disableContinueOption = false;
    private bool hasCalledAnalytics = false;
    private int framesSinceContinue = -1;
    private int frameCountAfterSetup = 0;

    void Awake()
    {
        instance = this;
        // The static spline list would otherwise keep chunks from the previous scene.
        SplineController.ResetSplineList();
        Currency = DataManager.GetCurrency();
        if (!ABTestManager.TestingCurrency)
        {
            currencyText.gameObject.SetActive(false);
        }
        MaterialController.newGame = true;
    }

    void Start()
    {
        ChallengeManager.BeginRound();
        Application.targetFrameRate = 60;
        Time.timeScale = 1f;
        UpdateSkins();
        SplineController.Reset();

        // The first chunk starts under the ball; two more follow it.
        GameObject go = Instantiate(splineChunk);
        lastChunk = go.GetComponent<SplineController>();
        lastChunk.InitializePoints(Vector3.down * 2f, 25f * Vector3.forward + Vector3.down * 6f, Vector3.up, Vector3.up, false);
        chunkEndPoint = lastChunk.sc.GetPoint(lastChunk.sc.pointCount - 1, SplineComputer.Space.World).position;
        MakeChunk();
        MakeChunk();

        gameOverPopup.SetActive(false);
        continuePrompt.SetActive(false);
        tutorial.SetActive(true);
        bestScoreText.text = PlayerPrefs.GetInt("best").ToString();
        // StartGame ignores taps until this counter reaches 5.
        frameCountAfterSetup = 1;
        RefreshRemoveAdsButton();
        VoodooSauce.ShowCrossPromo();
    }

    /// <summary>
    /// The next chunk continues from the last two points of the previous one; solid and gap
    /// chunks alternate, as in StageGameManager.
    /// </summary>
    private void MakeChunk()
    {
        GameObject go = Instantiate(splineChunk);
        SplineController chunk = go.GetComponent<SplineController>();
        int c = lastChunk.sc.pointCount;
        SplinePoint[] splinePoints = lastChunk.sc.GetPoints(SplineComputer.Space.World);
        chunk.InitializePoints(splinePoints[c - 2].position, splinePoints[c - 1].position, splinePoints[c - 2].normal, splinePoints[c - 1].normal, isGap);
        lastChunk = chunk;
        chunkEndPoint = lastChunk.sc.GetPoint(lastChunk.sc.pointCount - 1, SplineComputer.Space.World).position;
        isGap = !isGap;
    }

    void Update()
    {
        if (frameCountAfterSetup >= 1 && frameCountAfterSetup < 50)
        {
            frameCountAfterSetup++;
        }
        if (frameCountAfterSetup >= 5)
        {
            StartGameLoadSpinner.SetActive(false);
            StartGameText.SetActive(true);
        }
        if (framesSinceContinue >= 0)
        {
            framesSinceContinue--;
        }
        scoreText.text = score.ToString();
        deathOverlay.color = new Color(deathOverlay.color.r, deathOverlay.color.g, deathOverlay.color.b, deathPercent);
        if (ABTestManager.TestingCurrency)
        {
            currencyText.text = Currency.ToString();
        }
        // A new chunk is made while the ball is within one chunk's drop of the road's end.
        if (player.transform.position.y < chunkEndPoint.y + 150f)
        {
            MakeChunk();
        }
    }

    public void StartGame()
    {
        if (frameCountAfterSetup < 5)
        {
            return;
        }
        VoodooSauce.HideCrossPromo();
        player.GetComponent<PlayerController>().StartGame();
        tutorial.SetActive(false);
        VoodooSauce.OnGameStarted();
    }

    public void SetScore(int s)
    {
        score = s;
    }

    public void AddCurrencyPickup(int amt)
    {
        Currency += amt;
    }

    /// <summary>
    /// The continue is offered once, when the ball can be put back on the road and a rewarded
    /// video is ready; otherwise the run ends.
    /// </summary>
    public void MakeGameOver()
    {
        if (player.GetComponent<PlayerController>().ValidateAndMoveToLastSafeLocation() && VoodooSauce.IsRewardedVideoAvailable() && !hasContinued)
        {
            continuePrompt.SetActive(true);
            gameOverPopup.SetActive(true);
            gameOverScoreText.text = score.ToString();
        }
        else
        {
            continuePrompt.SetActive(false);
            EndGame();
        }
        VoodooSauce.ShowCrossPromo();
    }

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

    public void Continue()
    {
        if (disableContinueOption)
        {
            return;
        }
        VoodooSauce.ShowRewardedVideo(RVCallback);
        hasContinued = true;
        // Retry is ignored for 90 frames, so the continue tap cannot also retry.
        framesSinceContinue = 90;
    }

    public void ContinueGame()
    {
        player.GetComponent<PlayerController>().StartGame();
        continueOverlay.SetActive(false);
    }

    public void ContinueSkipOrTimeout()
    {
        disableContinueOption = true;
        EndGame();
    }

    /// <summary>
    /// The run is reported once: games played, the best score, the round's stats and unlocks.
    /// The coins are saved every time.
    /// </summary>
    void EndGame()
    {
        gameOverPopup.SetActive(true);
        gameOverScoreText.text = score.ToString();
        if (!hasCalledAnalytics)
        {
            DataManager.IncGamesPlayed();
            if (score > PlayerPrefs.GetInt("best"))
            {
                PlayerPrefs.SetInt("best", score);
            }
            print("Reported score and ended game");
            VoodooSauce.OnGameFinished(score);
            ChallengeManager.EndRound(score);
        }
        hasCalledAnalytics = true;
        bestScoreText.text = PlayerPrefs.GetInt("best").ToString();
        DataManager.SetCurrency(Currency);
    }

    public void Retry()
    {
        if (framesSinceContinue > 0)
        {
            return;
        }
        if (!hasCalledAnalytics)
        {
            EndGame();
        }
        VoodooSauce.ShowInterstitial(InterstitialCompleteCallback, false);
        SceneManager.LoadScene("PlayScene");
    }

    void InterstitialCompleteCallback()
    {
        print("ad callback");
    }

    public void RefreshRemoveAdsButton()
    {
        removeAdsButton.SetActive(!VoodooSauce.IsPremium());
    }

    public void UpdateSkins()
    {
        player.GetComponent<PlayerController>().UpdateSkin();
        SplineController.RefreshRoadSkin();
        SplineController.RefreshCheckpoints();
    }
}
