/*
 * Runs a continue countdown, shows the remaining whole seconds and punches the button on each
 * tick. When time runs out it shrinks the button and reports a timeout once, to whichever game
 * manager exists.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ContinueButtonAnimator : MonoBehaviour
{
    public Image shine;
    public GameObject button;

    private bool once;
    public Text timeText;
    /// <summary>
    /// Starting at 5.9 makes the label show 5 at first, and the first tick comes after 0.9 seconds
    /// when the floor drops to 4.
    /// </summary>
    private float timeToRespond = 5.9f;
    private int timeIntVal = 5;

    // Start is called before the first frame update
    void Start()
    {
        shine.rectTransform.DOMove(new Vector3(-504, 93), 3).SetLoops(-1);
        timeText.text = timeIntVal.ToString();
    }

    // Update is called once per frame
    void Update()
    {
        timeToRespond -= Time.deltaTime * 1;

        // The floor falls below timeIntVal once per whole second. After 0 is shown, the timer
        // passes below zero, the floor becomes -1, and the else branch runs.
        if(Mathf.FloorToInt(timeToRespond) < timeIntVal)
        {
            if(timeIntVal > 0)
            {
                timeIntVal = Mathf.FloorToInt(timeToRespond);

                button.transform.DOPunchScale(Vector3.one * 0.1f, 0.25f, 4, 0.5f);

                timeText.text = timeIntVal.ToString();
            }
            else
            {
                // Once the timer is past zero the outer test holds on every frame, so this flag
                // keeps the shrink and the timeout call to a single run.
                if (!once)
                {
                    once = true;
                    button.transform.DOScale(Vector3.zero, 0.25f);

                    if(GameManager.instance != null)
                    {
                        GameManager.instance.ContinueSkipOrTimeout();
                    }
                    else if(StageGameManager.instance != null)
                    {
                        StageGameManager.instance.ContinueSkipOrTimeout();
                    }

                    print("Button animation called end");
                }
            }
        }
    }
}
