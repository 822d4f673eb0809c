using UnityEngine;

/// <summary>
/// Endless mode's game manager (PlayScene), the counterpart of StageGameManager.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    /// <summary>
    /// The coin balance shown by the skins menu and spent by ChallengeManager.
    /// </summary>
    public static int Currency;

    void Awake()
    {
        instance = this;
        Currency = DataManager.GetCurrency();
    }

    public void ContinueSkipOrTimeout()
    {
    }

    public void RefreshRemoveAdsButton()
    {
    }

    public void UpdateSkins()
    {
    }
}
