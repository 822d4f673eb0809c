using DG.Tweening;
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    public static int bonusOffset = 0;
    public int number = 0;
    public TextMesh numberText;

    public GameObject perfectZone;

    public GameObject t1;
    public GameObject t2;

    private int baseNumber;
    private int localBonusOffset = 0;

    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Sets this checkpoints initial number and content
    /// </summary>
    /// <param name="n"></param>
    public void Set(int n)
    {
        baseNumber = n;
        number = baseNumber;
        numberText.text = number.ToString();

#if !UNITY_WEBGL && !UNITY_EDITOR
		if (ABTestManager.TestingScoring)
		{
			float val = Random.value;

			if(val < 0.34f)
			{
				perfectZone.transform.localPosition += Vector3.left * 0.6f;
			}
			else if(val < 0.67f)
			{
				perfectZone.transform.localPosition += Vector3.right * 0.6f;
			}			
		}
		else
		{
			perfectZone.SetActive(false);
		}
#endif
    }

    // Update is called once per frame
    void Update()
    {
    }
}
