/*
 * Coin-pickup ring: a sprite that follows the player and faces the main camera, starting hidden at
 * zero alpha. Animate restarts it from zero scale at full colour, growing it to size while fading
 * it out over duration.
 */
using UnityEngine;
using DG.Tweening;
using StackableDecorator;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine.UI;

public class LevelsRingAnimate : MonoBehaviour
{
	public float duration;
	public float size;
	public Color solidColor;

	SpriteRenderer sr;

    void Start () {
        sr = GetComponent<SpriteRenderer>();
		solidColor = sr.color;
        sr.color = new Color(solidColor.r, solidColor.g, solidColor.b, 0f);
    }

    private void Update() {
        transform.position = LevelsPlayerController.instance.transform.position;
        transform.LookAt(Camera.main.transform);
    }

    public void Animate() {
        // DOKill(true) completes any leftover tweens first, so they can't overwrite the reset
        // scale and colour below.
        transform.DOKill(true);
        sr.DOKill(true);

        transform.localScale = Vector3.zero;
        sr.color = solidColor;
        sr.DOFade(0, duration);
        transform.DOScale(Vector3.one * size, duration).SetEase(Ease.OutQuad);

    }

}
