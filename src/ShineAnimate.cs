/*
 * Slides this rect to local x = distance over 3 seconds, restarting forever.
 */
using UnityEngine;
using DG.Tweening;

public class ShineAnimate : MonoBehaviour {

	public float distance = -500;

	void Start () {
		GetComponent<RectTransform>().DOLocalMove(new Vector3(distance,0), 3f).SetLoops(-1);
	}
	
	void Update () {
	
	}
}
