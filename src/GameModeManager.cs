/*
 * Shows the mode-toggle button only when the A/B test has stages mode on without the no-endless
 * variant; pressing it switches between PlayScene and StagesPlayScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameModeManager : MonoBehaviour
{
    public GameObject toggleGameModeButton;

    // Start is called before the first frame update
    void Start()
    {
        // The no-endless flag is checked first, so it hides the button even when stages mode is
        // also set.
        if (ABTestManager.TestingStagesModeNoEndless)
        {
            toggleGameModeButton.SetActive(false);
        }
        else if (ABTestManager.TestingStagesMode)
        {
            toggleGameModeButton.SetActive(true);
        }
        else
        {
            toggleGameModeButton.SetActive(false);
        }
    }

    public void ToggleGameMode()
    {
        if (SceneManager.GetActiveScene().name == "PlayScene")
        {
            SceneManager.LoadScene("StagesPlayScene");
        }
        else
        {
            // Any scene other than PlayScene loads PlayScene.
            SceneManager.LoadScene("PlayScene");
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
