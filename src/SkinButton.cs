using UnityEngine;
using UnityEngine.UI;

public class SkinButton : MonoBehaviour
{

    public GameObject lockImg, selectedImg, newImg;

    private Unlockable unlockable;

    private Button button;

    void Awake()
    {
        button = GetComponent<Button>();
    }

    /// <summary>
    /// Shows the unlockable's shop image, its lock, whether it is the skin in use and the new
    /// badge. Call this only after Awake, because the button is fetched there.
    /// </summary>
    public void Setup(Unlockable unlockable)
    {
        this.unlockable = unlockable;

        button.image.sprite = unlockable.unlockImage;
        RefreshIsUnlocked();
        selectedImg.SetActive(GetSelectedId() == unlockable.ID);
        newImg.SetActive(ChallengeManager.GetUnlockShouldNotify(unlockable.ID));
    }

    private string GetSelectedId()
    {
        if (unlockable.rewardType == Unlockable.Reward.Road)
            return ChallengeManager.SelectedRoad;
        if (unlockable.rewardType == Unlockable.Reward.Glass)
            return ChallengeManager.SelectedGlass;
        return ChallengeManager.SelectedBall;
    }

    public void RefreshIsUnlocked()
    {
        lockImg.SetActive(!unlockable.isUnlocked);
        newImg.SetActive(ChallengeManager.GetUnlockShouldNotify(unlockable.ID));
    }

    public bool IsUnlocked()
    {
        return unlockable.isUnlocked;
    }

    public Unlockable GetUnlockable()
    {
        return unlockable;
    }

    /// <summary>
    /// The unlock ID, which is also the store product id of a premium skin.
    /// </summary>
    public string GetId()
    {
        return unlockable.ID;
    }

    public string GetDescription()
    {
        return unlockable.description;
    }

    /// <summary>
    /// The target value: the price of a coin skin.
    /// </summary>
    public int GetValue()
    {
        return unlockable.targetValue;
    }

    public Unlockable.Challenge GetChallengeType()
    {
        return unlockable.type;
    }

    /// <summary>
    /// Progress as current/target, only for a locked skin whose challenge counts toward its
    /// target.
    /// </summary>
    public string GetFormattedProgress()
    {
        if (unlockable.isUnlocked || unlockable.type == Unlockable.Challenge.Currency || unlockable.type == Unlockable.Challenge.Premium
            || unlockable.type == Unlockable.Challenge.Null || unlockable.type == Unlockable.Challenge.LoginStreak
            || unlockable.type == Unlockable.Challenge.ScoreExactly)
            return string.Empty;

        return Mathf.Min(unlockable.GetCurrentValue(), unlockable.targetValue) + "/" + unlockable.targetValue;
    }

    public void Focus()
    {
        
    }

    /// <summary>
    /// Puts this skin in use and shows the selected mark.
    /// </summary>
    public void Select()
    {
        if (unlockable.rewardType == Unlockable.Reward.Road)
            ChallengeManager.SetCurrentRoad(unlockable.ID);
        else if (unlockable.rewardType == Unlockable.Reward.Glass)
            ChallengeManager.SetCurrentGlass(unlockable.ID);
        else if (unlockable.rewardType == Unlockable.Reward.Ball)
            ChallengeManager.SetCurrentBall(unlockable.ID);

        selectedImg.SetActive(true);
    }

    public void UnSelect()
    {
        selectedImg.SetActive(false);
    }
}
