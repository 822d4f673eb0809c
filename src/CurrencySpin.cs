/*
 * Spins the visual around its local forward axis every frame. PickupAnimate sets grabbed, so
 * Update then pins the object to the player's position; the visual shrinks, moves up and forward,
 * and after that scales to zero before the object is destroyed.
 */
using UnityEngine;
using DG.Tweening;

public class CurrencySpin : MonoBehaviour
{
    public bool Reversed = false;

    public GameObject VisualParent;
    public GameObject Particles;

    private bool grabbed;

    // Start is called before the first frame update
    void Start()
    {
    }

    void Update()
    {
        VisualParent.transform.Rotate(Vector3.forward * Time.deltaTime * 100);

        if(grabbed)
        {
            if(PlayerController.instance != null)
            {
                transform.position = PlayerController.instance.transform.position;
            }

            // If both controllers exist, the stage player wins because its position is assigned
            // last.
            if(StagePlayerController.instance != null)
            {
                transform.position = StagePlayerController.instance.transform.position;
            }
        }
    }

    public void PickupAnimate()
    {
        grabbed = true;
        Particles.SetActive(false);

        VisualParent.transform.localScale = Vector3.one / 3;
        VisualParent.transform.DOLocalMoveZ(1, 0.35f);
        VisualParent.transform.DOLocalMoveY(1, 0.25f).OnComplete(
            delegate 
            {
                VisualParent.transform.DOScale(Vector3.zero, 0.1f);
                // The 0.15 second destroy delay outlasts the 0.1 second scale-out, so the shrink
                // finishes first.
                GameObject.Destroy(this.gameObject, 0.15f);
            }).SetEase(Ease.OutElastic, 0.1f, 0.1f);
    }
}
