/*
 * Sets the attached UI Text's font and string from LocalizationManager once, at Start, using key;
 * does nothing if there is no Text component.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
    public string key;

    private void Start()
    {
        Text text = GetComponent<Text>();

        if (text != null)
        {
            text.font = LocalizationManager.instance.GetCurrentFont();
            text.text = LocalizationManager.instance.GetLocalizedValue(key);
        }
        


    }
}
