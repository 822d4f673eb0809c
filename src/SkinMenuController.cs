/*
 * Runs the skin menu: a horizontal carousel of ball, road or gate unlockables built from
 * ChallengeManager lists, plus a queue of popups announcing newly completed unlocks. Start loads
 * the pending popup queue and shows its head, and HidePopup and PopupUse drop that head and chain
 * the next popup after the fade. Show and the tab handlers call Refresh to rebuild the buttons.
 * Update picks whichever button sits nearest the screen's horizontal center, and
 * UpdateSelectedButton turns it into the description, use and buy controls. A static instance lets
 * RefreshUnlocked reach the live menu.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;


public class SkinMenuController : MonoBehaviour {
    /// <summary>
    /// Decides which list the carousel shows; the field's default BALL value is what Refresh uses
    /// before any tab is chosen.
    /// </summary>
    private enum SkinType { BALL, GATE, ROAD };
    /// <summary>
    /// Set in Awake so the static RefreshUnlocked can reach the menu; it is never cleared here, so
    /// it refers to the last instance awakened.
    /// </summary>
    private static SkinMenuController instance;

    public Text descriptionText;

    public GameObject useButton;
    public GameObject popup;
    public GameObject buyButton;
    public Text buyButtonText;
    public GameObject buyPremiumButton;
    public Text buyPremiumText;

    public Button ballButton;
    public Button roadButton;
    public Button gateButton;

    public GameObject skinButtonPrefab;
    public CanvasGroup menuGroup;
    public RectTransform scrollContent;

    /// <summary>
    /// Unlockables of the current tab, refilled by Refresh; skinButtons holds one button per entry,
    /// in the same order.
    /// </summary>
    private List<Unlockable> currentUnlockables = new List<Unlockable>();
    private List<SkinButton> skinButtons = new List<SkinButton>();
    /// <summary>
    /// Button nearest the screen center, chosen in Update; null until a frame runs with the menu
    /// visible and buttons present.
    /// </summary>
    private SkinButton selectedSkinButton;

    public Button popupUseButton;
    public Button popupOkButton;

    private SkinType currentSkinType;

    public Image popupImg;
    public Text popupTitleText;
    public Text popupChallengeText;

    /// <summary>
    /// Queue of unlocks still waiting for a popup; index 0 is the one on screen and is removed when
    /// its popup closes.
    /// </summary>
    private List<Unlockable> justCompletedUnlockables = new List<Unlockable>();

    public Image skinButtonImg;
    public GameObject skinButtonNotification;

    public GameObject ballNotif;
    public GameObject roadNotif;
    public GameObject gateNotif;

    public Text coinText;

    private void Awake() {
        instance = this;
    }

    void Start () {
        // The menu starts hidden; Show turns it on.
        menuGroup.gameObject.SetActive(false);

        // fillAmount is clamped to 0..1, so overall completion is shown as a fraction of the
        // radial fill.
        skinButtonImg.fillAmount = ChallengeManager.GetCompletePercentAll();

        justCompletedUnlockables = ChallengeManager.GetListOfShouldPopups();

        if(justCompletedUnlockables.Count > 0){
            ShowPopup();
        }

        RefreshSkinButtonNotif();

        // The coin counter is shown only for the currency test group.
        if (ABTestManager.TestingCurrency){
            coinText.gameObject.SetActive(true);
            coinText.text = GameManager.Currency.ToString();


        } else {
            coinText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Re-reads lock state for every button and the selected button's controls; it does nothing
    /// while no menu exists or while it is hidden.
    /// </summary>
    public static void RefreshUnlocked(){
        if(instance != null){
        if (instance.menuGroup.gameObject.activeSelf) {
            if(instance.skinButtons != null){
                foreach (SkinButton button in instance.skinButtons)
                {
                    button.RefreshIsUnlocked();
                }

                instance.UpdateSelectedButton();
            }
        }
    }
    }

    public void Show(){
        menuGroup.gameObject.SetActive(true);

        menuGroup.alpha = 0f;
        menuGroup.DOFade(1f,0.25f);
        // Side padding lets the first and last buttons scroll to the center: 440 is scaled by the
        // aspect ratio relative to 9:16, e.g. 1080x1920 gives 0.5625 * 0.5625 * 440 = 139 pixels.
        scrollContent.gameObject.GetComponent<HorizontalLayoutGroup>().padding.left = (int)(1f * Screen.width / Screen.height * .5625f * 440);
        scrollContent.gameObject.GetComponent<HorizontalLayoutGroup>().padding.right = (int)(1f * Screen.width / Screen.height * .5625f * 440);


        Refresh();

        RefreshSkinButtonNotif();
    }

    /// <summary>
    /// Shows the head of the pending queue with a 0.2 second fade-in; the buttons are re-enabled
    /// here because HidePopup and PopupUse disable them.
    /// </summary>
    public void ShowPopup() {
        popup.SetActive(true);
        popupUseButton.interactable = true;
        popupOkButton.interactable = true;


        popup.GetComponent<CanvasGroup>().alpha = 0f;
        popup.GetComponent<CanvasGroup>().DOFade(1f,0.2f);

        if (justCompletedUnlockables.Count > 0) {
            Unlockable unlockable = justCompletedUnlockables[0];

            popupTitleText.font = LocalizationManager.instance.GetCurrentFont();
            // Glass rewards are presented as gates; anything that is neither road nor glass gets
            // the ball title.
            if(unlockable.rewardType == Unlockable.Reward.Road){
                popupTitleText.text = LocalizationManager.instance.GetLocalizedValue("new_road_unlocked");
            } else if(unlockable.rewardType == Unlockable.Reward.Glass){
                popupTitleText.text = LocalizationManager.instance.GetLocalizedValue("new_gate_unlocked");
            } else {
                popupTitleText.text = LocalizationManager.instance.GetLocalizedValue("new_ball_unlocked");
            }

            popupImg.sprite = unlockable.unlockImage;
            popupChallengeText.text = unlockable.description;

            //Set this unlockable notification as seen
            ChallengeManager.SetUnlockPopupSeen(unlockable.ID, true);


            string name = "ChallengeComplete";
            
            // The analytics event records the unlock id with session count, games played and days
            // since install.
            var parameters = new Dictionary<string, object>();
            parameters.Add("id", unlockable.ID);
            parameters.Add("num_sessions", DataManager.GetSessions());
            parameters.Add("num_games", DataManager.GetGamesPlayed());
            parameters.Add("days_since_install", GetDaysSinceInstall());

            Analytics.CustomEvent(name, parameters);
        }
    }

    /// <summary>
    /// Returns days since first login as a fraction, e.g. 36 hours ago gives 1.5; FirstLogin is
    /// read as a DateTime.ToBinary value, and a null or unparseable value gives 0.
    /// </summary>
    private float GetDaysSinceInstall(){
        if(ChallengeManager.FirstLogin != null){
            DateTime instDt = DateTime.Now;
            try {
                instDt = DateTime.FromBinary(long.Parse(ChallengeManager.FirstLogin));
            } catch {
                return 0f;
            }
            

            TimeSpan dateDifference = DateTime.Now.Subtract(instDt);
            return (float)dateDifference.TotalDays;
        }

        return 0f;
    }

    /// <summary>
    /// Closes the current popup: drops the queue head, then after a 0.2 second fade either shows
    /// the next queued unlock or deactivates the popup.
    /// </summary>
    public void HidePopup() {
        popupUseButton.interactable = false;
        popupOkButton.interactable = false;

        if (justCompletedUnlockables.Count > 0) {
            justCompletedUnlockables.RemoveAt(0);
        }

        RefreshSkinButtonNotif();

        Sequence s = DOTween.Sequence();
        s.Append(popup.GetComponent<CanvasGroup>().DOFade(0f,0.2f));
        // The branch is chosen after RemoveAt, so the callback shows the new head of the queue.
        if (justCompletedUnlockables.Count > 0){
            s.AppendCallback(delegate {
                ShowPopup();
            });
        } else {
            s.AppendCallback(delegate {
                popup.SetActive(false);
            });
        }

    }

    /// <summary>
    /// Equips the announced unlock in its slot and marks its notification seen so the tab badge
    /// clears. It then pushes the change to the running game scene and closes the popup through
    /// HidePopup.
    /// </summary>
    public void PopupUse() {
        popupUseButton.interactable = false;
        popupOkButton.interactable = false;

        if (justCompletedUnlockables.Count > 0) {
            Unlockable unlockable = justCompletedUnlockables[0];

            ChallengeManager.SetUnlockNotifySeen(unlockable.ID, true);

            if(unlockable.rewardType == Unlockable.Reward.Road){
                ChallengeManager.SetCurrentRoad(unlockable.ID);
            } else if(unlockable.rewardType == Unlockable.Reward.Glass){
                ChallengeManager.SetCurrentGlass(unlockable.ID);
            } else if(unlockable.rewardType == Unlockable.Reward.Ball){
                ChallengeManager.SetCurrentBall(unlockable.ID);
            }

            UpdateSkinsHelper();
        }

        HidePopup();
    }

    /// <summary>
    /// Appends to currentUnlockables; Refresh clears the list first, so each call leaves just the
    /// given tab's items.
    /// </summary>
    private void SetCurrentUnlocks(List<Unlockable> unlockables){

        print(unlockables.Count);

        foreach (var un in unlockables)
        {
            currentUnlockables.Add(un);
        }
    }

    /// <summary>
    /// Rebuilds the carousel for currentSkinType. All tab backgrounds are cleared and only the
    /// active one is made white, old buttons are destroyed, and one prefab instance per unlockable
    /// is parented under scrollContent.
    /// </summary>
    public void Refresh() {
        ballButton.image.color = Color.clear;
        roadButton.image.color = Color.clear;
        gateButton.image.color = Color.clear;

        foreach (var button in skinButtons)
        {
            Destroy(button.gameObject);
        }

        skinButtons.Clear();
        currentUnlockables.Clear();

        print(currentSkinType);

        if(currentSkinType == SkinType.ROAD){
            roadButton.image.color = new Color(1, 1, 1, 1);
            SetCurrentUnlocks(ChallengeManager.GetRoadUnlockables());
        } else if(currentSkinType == SkinType.GATE){
            gateButton.image.color = new Color(1, 1, 1, 1);
            SetCurrentUnlocks(ChallengeManager.GetGlassUnlockables());
        } else {
            ballButton.image.color = new Color(1, 1, 1, 1);
            SetCurrentUnlocks(ChallengeManager.GetBallUnlockables());
        }

        foreach (var ball in currentUnlockables)
        {
            GameObject button = Instantiate(skinButtonPrefab);
            button.GetComponent<SkinButton>().Setup(ball);
            button.transform.parent = scrollContent.transform;
            // Assigning transform.parent keeps world scale, so local scale is reset to one
            // afterwards.
            button.transform.localScale = Vector3.one;
            skinButtons.Add(button.GetComponent<SkinButton>());
        }

        // Resets the horizontal scroll position for the new list; Update picks the centered button
        // on the next frame.
        scrollContent.transform.position = new Vector3(0, scrollContent.transform.position.y,scrollContent.transform.position.z);
    }

    /// <summary>
    /// Tab handlers: each sets the skin type and rebuilds the carousel.
    /// </summary>
    public void ChangeToBallsMenu(){
        currentSkinType = SkinType.BALL;

        Refresh();
    }

    public void ChangeToGateMenu(){
        currentSkinType = SkinType.GATE;

        Refresh();
    }

    public void ChangeToRoadMenu(){
        currentSkinType = SkinType.ROAD;

        Refresh();
    }

    /// <summary>
    /// Fades out over 0.25 seconds and deactivates afterwards; badges and in-scene skins are
    /// refreshed at once, not after the fade.
    /// </summary>
    public void Hide() {
        Sequence s = DOTween.Sequence();
        s.Append(menuGroup.DOFade(0f,0.25f));
        s.AppendCallback(delegate {
            menuGroup.gameObject.SetActive(false);
        });

        RefreshSkinButtonNotif();
        UpdateSkinsHelper();
    }

    /// <summary>
    /// Tells the scene's game manager to re-apply skins; only the two named scenes are handled, and
    /// a missing manager is skipped.
    /// </summary>
    private void UpdateSkinsHelper()
    {
        Scene scene = SceneManager.GetActiveScene();

        if (scene.name == "PlayScene")
        {
            if (GameManager.instance != null)
            {
                GameManager.instance.UpdateSkins();
            }

        }

        if (scene.name == "StagesPlayScene")
        {
            if (StageGameManager.instance != null)
            {
                StageGameManager.instance.UpdateSkins();
            }
        }
    }

    /// <summary>
    /// Spends coins on the selected currency unlock; it returns without effect when the balance is
    /// below the price, the same case in which the buy button is disabled.
    /// </summary>
    public void Buy() {
        if(GameManager.Currency < selectedSkinButton.GetValue()){
            return;
        }
        ChallengeManager.UnlockCurrencyChallenge(selectedSkinButton.GetUnlockable());

        // Re-run so the buy button gives way to the use button once the item is unlocked.
        UpdateSelectedButton();

        if (ABTestManager.TestingCurrency){
            coinText.text = GameManager.Currency.ToString();
        }

        selectedSkinButton.RefreshIsUnlocked();
    }

    /// <summary>
    /// Starts a store purchase for the selected button's id; no menu state changes here.
    /// </summary>
    public void BuyPremium() {
        VoodooSauce.Purchase(selectedSkinButton.GetId());
    }

    /// <summary>
    /// Sets the main badge and each tab badge according to whether any unlock of that kind still
    /// awaits a notification.
    /// </summary>
    private void RefreshSkinButtonNotif(){
        if (ChallengeManager.GetListOfShouldNotify().Count > 0){
            skinButtonNotification.SetActive(true);
        } else {
            skinButtonNotification.SetActive(false);
        }

        if (ChallengeManager.GetListOfShouldNotify(Unlockable.Reward.Ball).Count > 0){
            ballNotif.SetActive(true);
        } else {
            ballNotif.SetActive(false);
        }

        if (ChallengeManager.GetListOfShouldNotify(Unlockable.Reward.Road).Count > 0){
            roadNotif.SetActive(true);
        } else {
            roadNotif.SetActive(false);
        }

        if (ChallengeManager.GetListOfShouldNotify(Unlockable.Reward.Glass).Count > 0){
            gateNotif.SetActive(true);
        } else {
            gateNotif.SetActive(false);
        }
    }

    /// <summary>
    /// Rebuilds the controls for the centered button: description with progress, a use button if it
    /// is unlocked, otherwise a priced buy button for currency unlocks or a premium button showing
    /// the description. The buy button is enabled only when affordable, e.g. 300 coins enables a
    /// 250 price.
    /// </summary>
    private void UpdateSelectedButton(){
        if (selectedSkinButton != null) { // Update description based on unlockable
			 
            buyButton.SetActive(false);
            buyPremiumButton.SetActive(false);

            if (selectedSkinButton.GetDescription() != string.Empty) {
                descriptionText.text = selectedSkinButton.GetDescription() + "  " + selectedSkinButton.GetFormattedProgress();
            } else {
                descriptionText.text = string.Empty;
            }
            
            if (selectedSkinButton.IsUnlocked()) {
                useButton.SetActive(true);
            } else {
                useButton.SetActive(false);

                if (selectedSkinButton.GetChallengeType() == Unlockable.Challenge.Currency) {
                    buyButton.SetActive(true);
                    buyButtonText.text = selectedSkinButton.GetValue().ToString();



                    if (GameManager.Currency >= selectedSkinButton.GetValue()) {
                        buyButton.GetComponent<Button>().interactable = true;
                    } else {
                        buyButton.GetComponent<Button>().interactable = false;
                    }



                }

                if(selectedSkinButton.GetChallengeType() == Unlockable.Challenge.Premium) {
                    buyPremiumButton.SetActive(true);
                    buyPremiumText.text = selectedSkinButton.GetDescription();
                }
            }

			// Premium items show their text on the premium button, so the description line is
			// cleared.
			if(selectedSkinButton.GetChallengeType() == Unlockable.Challenge.Premium){
				descriptionText.text = string.Empty;
			}
           
            // Enlarges the selection; Update kills this tween and resets scale when the selection
            // moves.
            selectedSkinButton.transform.DOScale(1.3f, 0.2f);

			// Viewing an unlock counts as seeing its notification, so badges are refreshed
			// afterwards.
			if(ChallengeManager.GetUnlockShouldNotify(selectedSkinButton.GetId())){
				ChallengeManager.SetUnlockNotifySeen(selectedSkinButton.GetId(), true);
			}

            selectedSkinButton.Focus();

            RefreshSkinButtonNotif();
        }
    }

    /// <summary>
    /// Unselects every button, then selects the centered one.
    /// </summary>
    public void Use(){
        foreach (var button in skinButtons)
        {
            button.UnSelect();
        }

        if (selectedSkinButton != null) {
            selectedSkinButton.Select();
        }
    }

    /// <summary>
    /// Each frame while visible, finds the button whose screen x is closest to the screen's
    /// horizontal center; e.g. with width 1080, buttons at 500 and 620 are 40 and 80 away, so 500
    /// wins. Only a change of choice triggers an update.
    /// </summary>
    void Update() {
        if (menuGroup.gameObject.activeSelf) {
            // Starting bound; a button farther than this from center is never picked.
            float distanceToCenter = 10000;
            SkinButton closestButton = null;

            foreach (var button in skinButtons)
            {
                float dist = Mathf.Abs(button.transform.position.x - (Screen.width/2));
                if (dist < distanceToCenter) {
                    distanceToCenter = dist;
                    closestButton = button;
                }
            }

            if (closestButton != null && closestButton != selectedSkinButton) {
                if (selectedSkinButton != null) {
                    // Kills the scale tween without completing it, then resets scale, so the old
                    // button does not stay enlarged.
                    selectedSkinButton.transform.DOKill(false);
                    selectedSkinButton.transform.localScale = Vector3.one;
                }
                
                selectedSkinButton = closestButton;
                UpdateSelectedButton();
            }
        }
    }
}
