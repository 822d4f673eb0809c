/*
 * Localizes a TextMesh in its children at Start. It applies the current font, gives any child
 * renderer named ScoreText a language-specific font material, then sets the text from key.
 */
using UnityEngine;

public class LocalizedTextMesh : MonoBehaviour {
    public string key;
    // Use this for initialization
    void Start () {
        TextMesh text = GetComponentInChildren<TextMesh>();
        if (text != null) {
            text.font = LocalizationManager.instance.GetCurrentFont();
        }

        MeshRenderer[] children = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer mr in children) {
            if (mr.name == "ScoreText") {
                string lang = LocalizationManager.instance.GetCurrentLanguage();
                Material newMat;
                // Japanese and both Chinese variants get their own font material; every other
                // language uses the default NotoFontMat.
                if (lang == "jap") {
                    newMat = Resources.Load("Fonts/NotoFontMat-jap") as Material;
                }
                else if (lang == "ch-t") {
                    newMat = Resources.Load("Fonts/NotoFontMat-cht") as Material;
                }
                else if (lang == "ch-s") {
                    newMat = Resources.Load("Fonts/NotoFontMat-chs") as Material;
                }
                else {
                    newMat = Resources.Load("Fonts/NotoFontMat") as Material;
                }
                mr.material = newMat;
            }
        }

        if (text != null) {
            text.text = LocalizationManager.instance.GetLocalizedValue(key);
        }
    }
}
