/*
 * Starts the same endless yoyo tween in two ways: cubeA uses the DOMove shortcut, and cubeB uses
 * the generic DOTween.To getter and setter.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Plugins.Options;

public class Basics : MonoBehaviour
{
	public Transform cubeA;
	public Transform cubeB;

	void Start()
	{
		DOTween.Init(false, true, LogBehaviour.ErrorsOnly);

		// SetRelative turns the target into an offset, so each cube swings between its start and
		// its start plus (-2, 2, 0).
		cubeA.DOMove(new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);
		DOTween.To(() => cubeB.position, x => cubeB.position = x, new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);
	}
}
