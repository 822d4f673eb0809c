/*
 * Runs the horizontally scrolling level select menu. Show and ShowCurrentLevel fade the menu in,
 * rebuild one LevelButton per level from LevelManager, and scroll so the first uncompleted or the
 * current level is in view. While the menu is active, Update selects the button whose x position
 * is nearest the screen's center, enlarges it and shows its description; PlayLevel passes that
 * selection to LevelManager and loads the play scene. Hide fades the menu out in the two menu
 * scenes and otherwise loads a scene chosen by an AB test flag.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelMenuController : MonoBehaviour
{
    public Text descriptionText;

    public GameObject playButton;

    public GameObject levelButtonPrefab;

    public CanvasGroup menuGroup;

    public RectTransform scrollContent;

    public ScrollRect scrollRect;

    List<LevelButton> levelButtons = new List<LevelButton>();

    LevelButton selectedLevelButton;

    public Image levelMenuButton;

    public GameObject newLevelNotification;

    public GameObject levelButtonParent;

    void Start()
    {
        menuGroup.gameObject.SetActive(false);

        if(levelMenuButton != null)
            levelMenuButton.fillAmount = LevelManager.instance.GetCompletedPercent();

        if (newLevelNotification != null)
        {
            if(LevelManager.instance.HasNewLevels())
            {
                newLevelNotification.SetActive(true);
            }
            else
            {
                newLevelNotification.SetActive(false);
            }
        }

        // The level button parent stays visible only while the levels AB test is active.
        if(levelButtonParent != null && !ABTestManager.TestingLevels)
        {
            levelButtonParent.SetActive(false);
        }
    }

    public void Show()
    {
        ShowHelper();

        int count = 0;
        RectTransform continueBtn = null;
        // count ends as the index of the first uncompleted level; if every level is completed,
        // continueBtn stays null and no snap happens.
        foreach(LevelButton btn in levelButtons)
        {
            if(!btn.GetLevel().isCompleted)
            {
                continueBtn = btn.gameObject.GetComponent<RectTransform>();
                print(btn.GetLevel().id);
                break;
            }
            count++;
        }

        if(continueBtn != null)
        {
            SnapTo(count);
        }        
    }

    public void ShowCurrentLevel()
    {
        ShowHelper();

        string id = LevelManager.instance.GetCurrentLevel().id;

        RectTransform continueBtn = null;
        int count = 0;

        // count ends as the index of the button whose level id equals the current level's id; with
        // no match the scroll position is left as Refresh set it.
        foreach (LevelButton btn in levelButtons)
        {
            if (btn.GetLevel().id == id)
            {
                continueBtn = btn.gameObject.GetComponent<RectTransform>();
                break;
            }
            count++;
        }

        if (continueBtn != null)
        {
            SnapTo(count);
        }
    }

    private void ShowHelper()
    {
        menuGroup.gameObject.SetActive(true);

        menuGroup.alpha = 0f;

        menuGroup.DOFade(1, 0.25f);

        // Padding scales with the screen's aspect ratio, for example 1080x1920 gives 1080/1920 =
        // 0.5625, times 0.5625 times 440, which is about 139 units on each side.
        scrollContent.gameObject.GetComponent<HorizontalLayoutGroup>().padding.left = (int)((1f * Screen.width / Screen.height) * 0.5625f * 440f);
        scrollContent.gameObject.GetComponent<HorizontalLayoutGroup>().padding.right = (int)((1f * Screen.width / Screen.height) * 0.5625f * 440f);
        // Buttons are rebuilt after the padding is set, so the forced canvas update in SnapTo lays
        // them out with the new padding.
        Refresh();
    }

    public void SnapTo(RectTransform target)
    {
        Canvas.ForceUpdateCanvases();

        // Both positions are converted into the scroll rect's local space, so the difference is
        // how far the content must move to bring the target to its left edge, before the padding
        // is added back.
        Vector2 vec = (Vector2)scrollRect.transform.InverseTransformPoint(scrollContent.position) - (Vector2)scrollRect.transform.InverseTransformPoint(target.position);

        scrollContent.anchoredPosition = new Vector2(vec.x + scrollContent.gameObject.GetComponent<HorizontalLayoutGroup>().padding.left, 0);
    }

    public void SnapTo(int idx)
    {
        Canvas.ForceUpdateCanvases();

        // Uses a fixed step of 225 units per button, so index 3 moves the content to x = -675.
        float inc = 225f;

        scrollContent.anchoredPosition = new Vector2(-1f * inc * idx, 0);
    }

    public void Hide()
    {
        Scene current_scene = SceneManager.GetActiveScene();
        if (current_scene.name == "PlayScene") //back to the main scene
        {
            Sequence s = DOTween.Sequence();

            s.Append(menuGroup.DOFade(0, 0.25f));
            s.AppendCallback(() => { menuGroup.gameObject.SetActive(false); });
        }
        else if (current_scene.name == "StagesPlayScene") //it's the level select scene
        {
            Sequence s = DOTween.Sequence();

            s.Append(menuGroup.DOFade(0, 0.25f));
            s.AppendCallback(() => { menuGroup.gameObject.SetActive(false); });

        }
        else if (ABTestManager.TestingStagesMode) //if there is no main scene, just load level stages
        {
            BackToStages();
        }
        else //if there is no main scene, just load the main scene
        {
            BackToInfinite();
        }
    }

    private void Refresh()
    {
        //destroy buttons first
        foreach(LevelButton lb in levelButtons)
        {
            // Destroy is carried out at the end of the frame, so old buttons exist until then even
            // though the list is cleared at once.
            Destroy(lb.gameObject);
        }
        levelButtons.Clear();

        List<Level> levels = LevelManager.instance.GetAllLevels();

        foreach(Level level in levels)
        {
            GameObject instance = Instantiate(levelButtonPrefab);
            // Setting parent keeps the world transform, which changes local scale under a scaled
            // canvas; the next line resets it to one.
            instance.transform.parent = scrollContent.transform;
            instance.transform.localScale = Vector3.one;
            LevelButton lb = instance.GetComponent<LevelButton>();
            lb.Setup(level);
            levelButtons.Add(lb);
        }

        // Resets the content's world x to 0 before any SnapTo call moves it.
        scrollContent.transform.position = new Vector3(0, scrollContent.transform.position.y, scrollContent.transform.position.z);
    }

    private void UpdateSelectedButton()
    {
        if(selectedLevelButton != null)
        {
            if(selectedLevelButton.GetDescription()!= string.Empty)
            {
                descriptionText.text = selectedLevelButton.GetDescription();
            }
            else
            {
                descriptionText.text = string.Empty;
            }

            // This tween is killed and the scale reset to one in Update when the selection moves
            // to another button.
            selectedLevelButton.gameObject.transform.DOScale(1.3f, 0.2f);

            selectedLevelButton.Focus();
        }
    }

    public void BackToStages()
    {
        SceneManager.LoadScene("StagesPlayScene");
    }

    public void BackToInfinite()
    {
        SceneManager.LoadScene("PlayScene");
    }

    public void PlayLevel()
    {
        // selectedLevelButton is chosen only in Update, so it is null until a frame has run with
        // the menu active.
        LevelManager.instance.SetCurrentLevel(selectedLevelButton.GetLevel());
        SceneManager.LoadScene("levelplayscene");
    }
  
    // Update is called once per frame
    void Update()
    {
        if(menuGroup.gameObject.activeSelf)
        {
            // Any button more than 10000 units from the screen's center is never chosen.
            float shortest = 10000;

            LevelButton closestButton = null;

            foreach(LevelButton btn in levelButtons)
            {
                // Compares each button's world x directly with half the screen width in pixels.
                float dist = Mathf.Abs(btn.transform.position.x - Screen.width / 2);

                if(dist < shortest)
                {
                    shortest = dist;
                    closestButton = btn;
                }
            }

            // Acts only when the nearest button changes: the old one's tween is killed and its
            // scale reset before the new one is enlarged.
            if(closestButton != null && closestButton != selectedLevelButton)
            {
                if(selectedLevelButton !=null)
                {
                    selectedLevelButton.transform.DOKill();
                    selectedLevelButton.transform.localScale = Vector3.one;
                }

                selectedLevelButton = closestButton;

                UpdateSelectedButton();
            }
        }
    }
}
