using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ColorTweener : MonoBehaviour
{
    public List<Color> colors;

    private Image img;

    // Start is called before the first frame update
    void Start()
    {
        img = GetComponent<Image>();

        // Each colour takes one second; with three colours a loop lasts 3 seconds.
        Sequence seq = DOTween.Sequence();

        if(colors.Count > 0)
        {
            img.color = colors[0];
        }

        for (int i = 0; i < colors.Count; i++)
        {
            Color c = colors[i];
            seq.Append(img.DOColor(c, 1));
        }

        // With -1 the loop runs forever; it starts from the last colour and blends back toward the
        // first.
        seq.SetLoops(-1);        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
