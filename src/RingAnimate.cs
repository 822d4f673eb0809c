/*
 * Keeps a ring sprite on the player, facing the main camera. Each Animate call replays a pulse
 * that scales from zero to size while fading out.
 */
using UnityEngine;
using DG.Tweening;

public class RingAnimate : MonoBehaviour
{
    public float duration;
    public float size;
    public Color solidColor;
    SpriteRenderer sr;

    // Use this for initialization
    void Start() {
        sr = GetComponent<SpriteRenderer>();
        // The sprite's own color replaces the inspector value, and Animate restores it.
        solidColor = sr.color;
        sr.color = new Color(solidColor.r, solidColor.g, solidColor.b, 0);
    }

    // Update is called once per frame
    void Update() {
        transform.position = PlayerController.instance.transform.position;

        transform.LookAt(Camera.main.transform);
    }

    public void Animate() {
        transform.DOKill(true);
        sr.DOKill(true);
        
        transform.localScale = Vector3.zero;
        sr.color = solidColor;

        sr.DOFade(0, duration).SetEase(Ease.InCubic);
        transform.DOScale(Vector3.one * size, duration);
    }
}
