using UnityEngine;

public class ButtonManager : MonoBehaviour {
	public GameObject phoneButtons, tabletButtons;
    // Use this for initialization
    void Start () {
        // 1f forces float division. Aspect below 1.5 gets tablet buttons, e.g. 1024x768 = 1.33;
        // 1920x1080 = 1.78 gets phone buttons.
        if (1f * Screen.width / Screen.height < 1.5f)
        {
            tabletButtons.SetActive(true);
            phoneButtons.SetActive(false);
        } else
        {
            tabletButtons.SetActive(false);
            phoneButtons.SetActive(true);
        }            
	}
    
	// Update is called once per frame
	void Update () {
	
	}
}
