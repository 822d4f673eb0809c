/*
 * Shows one level in the level menu. Setup takes a Level, swaps the button sprite and the
 * completed badge to match isCompleted, shows the new badge until the level has been played, and
 * writes the level's name as the label. The Button is fetched in Awake, so Setup must run after
 * the object has awoken.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour
{

    public Sprite completedSprite, notCompletedSprite;

    public Text leveNumberText;

    public GameObject newImg, completedImg;

    private string id;

    private Level level;

    private Button button;

    void Awake()
    {
        button = GetComponent<Button>();
    }

    private void Start()
    {
        
    }

    public void Setup(Level level)
    {
        this.level = level;

        if(level.isCompleted)
        {
            button.image.sprite = completedSprite;
            completedImg.SetActive(true);
        }
        else
        {
            button.image.sprite = notCompletedSprite;
            completedImg.SetActive(false);
        }

        // The new badge stays visible until hasPlayed becomes true, which LevelManager.PlayLevel
        // sets when the level is entered.
        if(level.hasPlayed)
        {
            newImg.SetActive(false);
        }
        else
        {
            newImg.SetActive(true);
        }

        leveNumberText.text = level.name;
    }

    public Level GetLevel()
    {
        return level;
    }

    public string GetDescription()
    {
        return level.description;
    }

    public void Focus()
    {
        
    }

    public void Click()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
