/*
 * Loads UI strings for one language from a JSON text asset in Resources into a key-value
 * dictionary, and picks a matching font. The first instance becomes the persistent singleton and
 * chooses the language from the system language in Awake; later duplicates destroy themselves.
 * LoadLocalizedText turns a language code into a resource name, fills the dictionary, loads the
 * font named by GetFontName, and saves the code to PlayerPrefs. Missing keys return a placeholder
 * message, and sprites are loaded from a folder named after the language code.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using System.Collections.Generic;

/// <summary>
/// The shape JsonUtility expects: a top-level object holding an items array of key/value pairs.
/// </summary>
[System.Serializable]
public class LocalizationData
{
    public LocalizationItem[] items;
}

[System.Serializable]
public class LocalizationItem
{
    public string key;
    public string value;
}


public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager instance;

    /// <summary>
    /// Cleared and refilled by each LoadLocalizedText call.
    /// </summary>
    Dictionary<string, string> localizedText = new Dictionary<string, string>();

    bool isReady = false;
    string missingTextString = "Localized text not found";
	
    /// <summary>
    /// Code of the last loaded language. It also names the Resources folder for sprites and is
    /// appended to missing-text messages.
    /// </summary>
    string currentLanguage = "NA";

    [SerializeField] private Font currentFont;

    public string GetCurrentLanguage() {
        return currentLanguage;
    }

	/// <summary>
	/// Only the first instance loads text, and DontDestroyOnLoad keeps it across scenes. Awake runs
	/// before any Start in its scene, so scripts reading instance in Start find the text already
	/// loaded.
	/// </summary>
	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			Setup();
		}
		else if (instance != this)
		{
			Destroy(gameObject);
		}

		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Maps the device language to a code; any language not listed falls back to English.
	/// </summary>
	void Setup()
	{
		if (Application.systemLanguage == SystemLanguage.English)
		{
			instance.LoadLocalizedText("en");
		}
		else if (Application.systemLanguage == SystemLanguage.French)
		{
			instance.LoadLocalizedText("fr");
		}
        else if (Application.systemLanguage == SystemLanguage.Italian)
        {
            instance.LoadLocalizedText("it");
        }
        else if (Application.systemLanguage == SystemLanguage.Portuguese)
        {
            instance.LoadLocalizedText("por");
        }
        else if (Application.systemLanguage == SystemLanguage.Spanish)
        {
            instance.LoadLocalizedText("es");
        }
        else if (Application.systemLanguage == SystemLanguage.Russian)
        {
            instance.LoadLocalizedText("ru");
        }
        else if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
        {
            instance.LoadLocalizedText("ch-s");
        }
        else if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
        {
            instance.LoadLocalizedText("ch-t");
        }
        else if (Application.systemLanguage == SystemLanguage.German)
        {
            instance.LoadLocalizedText("de");
        }
        else if (Application.systemLanguage == SystemLanguage.Japanese)
        {
            instance.LoadLocalizedText("jap");
        }
        else
		{
			instance.LoadLocalizedText("en");
		}
	}

    /// <summary>
    /// Returns the code saved by LoadLocalizedText, or NA if nothing has been saved.
    /// </summary>
    public string GetSavedLang() {
        return PlayerPrefs.GetString("lang", "NA");
    }

    /// <summary>
    /// Unknown codes load the English file. The Chinese codes lose their hyphen in the file name,
    /// so ch-s maps to localizedText_chs.
    /// </summary>
    string GetFilePath(string langCode) {
        if (langCode == "en") {
            return "localizedText_en";
        }
        else if (langCode == "de") {
            return "localizedText_de";
        }
        else if (langCode == "fr") {
            return "localizedText_fr";
        }
        else if (langCode == "it") {
            return "localizedText_it";
        }
        else if (langCode == "es") {
            return "localizedText_es";
        }
        else if (langCode == "ru") {
            return "localizedText_ru";
        }
        else if (langCode == "por") {
            return "localizedText_por";
        }
        else if (langCode == "ch-s") {
            return "localizedText_chs";
        }
        else if (langCode == "ch-t") {
            return "localizedText_cht";
        }
        else if (langCode == "jap") {
            return "localizedText_jap";
            
        }
        else {
            return "localizedText_en";
        }
    }

    public void LoadLocalizedText(string langCode)
    {
        LoadLocalizedText(langCode, GetFilePath(langCode));
    }

    /// <summary>
    /// The CJK languages get their own Noto fonts; every other code, known or not, uses
    /// NotoSans-Medium.
    /// </summary>
    public string GetFontName() {
        if (currentLanguage == "en") {
            return "NotoSans-Medium";
        }
        else if (currentLanguage == "de") {
            return "NotoSans-Medium";

        }
        else if (currentLanguage == "fr") {
            return "NotoSans-Medium";

        }
        else if (currentLanguage == "it") {
            return "NotoSans-Medium";
        }
        else if (currentLanguage == "es") {
            return "NotoSans-Medium";

        }
        else if (currentLanguage == "ru") {
            return "NotoSans-Medium";
            
        }
        else if (currentLanguage == "por") {
            return "NotoSans-Medium";

        }
        else if (currentLanguage == "ch-t") {
            return "NotoSansCJKtc-Regular";

        }
        else if (currentLanguage == "ch-s") {
            return "NotoSansCJKsc-Regular";

        }
        else if (currentLanguage == "jap") {
            return "NotoSansCJKjp-Regular";
        }
        else {
            return "NotoSans-Medium";
        }
    }

    public Font GetCurrentFont() {
        return currentFont;
    }

    /// <summary>
    /// currentLanguage and isReady are set even when the file is missing, leaving an empty
    /// dictionary so every lookup returns the placeholder. A duplicate key in the JSON makes
    /// Dictionary.Add throw, stopping the load partway.
    /// </summary>
    public void LoadLocalizedText(string langCode, string fileName)
	{
		localizedText.Clear();
        currentLanguage = langCode;

        TextAsset targetFile = Resources.Load<TextAsset>(fileName);
		if(targetFile != null)
        {
            LocalizationData loadedData = JsonUtility.FromJson<LocalizationData>(targetFile.text);

            for (int i = 0; i < loadedData.items.Length; i++)
            {
                localizedText.Add(loadedData.items[i].key, loadedData.items[i].value);
            }
            Debug.Log("Data loaded, dictionary contains: " + localizedText.Count + " entries");
        }
        else
        {
            Debug.LogError("Cannot find file!");
        }
        // Loaded after currentLanguage is set, because GetFontName reads it.
        currentFont = Resources.Load<Font>("Fonts/" + GetFontName());

        // Saves the chosen code under the "lang" key for GetSavedLang.
        PlayerPrefs.SetString("lang", langCode);
        PlayerPrefs.Save();

        isReady = true;
    }




    public bool HasLocalizedValue(string key) {
        return localizedText.ContainsKey(key);
    }

    /// <summary>
    /// A missing key gives the placeholder plus the language code, for example "Localized text not
    /// found - fr", never null.
    /// </summary>
    public string GetLocalizedValue(string key)
	{
		string result = missingTextString + " - " + currentLanguage;

		if (localizedText.ContainsKey(key))
		{
			result = localizedText[key];
		}

		return result;
	}

    /// <summary>
    /// Returns null when there is no sprite at &lt;language&gt;/&lt;key&gt;; LocalizedImage then
    /// keeps its existing sprite.
    /// </summary>
    public Sprite GetLocalizedSprite(string key) {
        return Resources.Load<Sprite>(currentLanguage + "/" + key);
    }

    public bool GetIsReady()
	{
		return isReady;
	}
}
