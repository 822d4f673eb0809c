using UnityEngine;
using UnityEngine.UI;

public class LocalizedImage : MonoBehaviour {
    public string key;
    // Use this for initialization
    void Start () {
        // Keeps the existing image if no localized sprite exists.
        Sprite sprite = LocalizationManager.instance.GetLocalizedSprite(key);
        if (sprite != null) {
            GetComponent<Image>().sprite = sprite;
        }

    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
