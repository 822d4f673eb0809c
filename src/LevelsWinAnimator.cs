/*
 * Pops a UI element in when it is created by scaling it from zero to full size over half a second
 * with a bouncing ease.
 */
using UnityEngine;
using DG.Tweening;
using StackableDecorator;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public class LevelsWinAnimator : MonoBehaviour {

	RectTransform rt;

	void Start () {
		rt = GetComponent<RectTransform>();
		rt.transform.localScale = Vector3.zero;
		rt.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBounce);
	}
	
	// Update is called once per frame
	void Update () {
	}
}
