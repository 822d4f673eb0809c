/*
 * Builds one sequence that moves up while rotating and then squashes on Y, with a relative X move
 * spanning the whole length.
 */
using DG.Tweening;
using UnityEngine;

public class Sequences : MonoBehaviour
{
	public Transform target;

	private void Start()
	{
		var sequence = DOTween.Sequence();

		sequence.Append(target.DOMoveY(2, 1));

		sequence.Join(target.DORotate(new Vector3(0, 135, 0), 1));

		sequence.Append(target.DOScaleY(0.2f, 1));

		// Duration() is 2 here, from the two appended one-second steps, so the X move inserted at
		// 0 covers the full sequence.
		sequence.Insert(0, target.DOMoveX(4, sequence.Duration()).SetRelative());

		// Four yoyo loops play forward, back, forward, back, and the object ends at its start.
		sequence.SetLoops(4, LoopType.Yoyo);
	}
}
