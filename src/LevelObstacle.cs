/*
 * Keeps an obstacle hidden and without collision until the player sphere comes within 25 units,
 * then enables both once and pops it in by scaling from zero to one over 0.25 seconds. After that
 * reveal, hasBeenSet stops the distance check.
 */
using DG.Tweening;
using UnityEngine;

public class LevelObstacle : MonoBehaviour
{
    private bool hasBeenSet;
    // Start is called before the first frame update
    void Start()
    {
        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<BoxCollider>().enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (!hasBeenSet)
        {
            // Reads LevelsPlayerController.instance every frame, so that instance must exist
            // before any obstacle updates.
            if(Mathf.Abs((LevelsPlayerController.instance.playerSphere.transform.position - transform.position).magnitude) < 25f)
            {
                GetComponent<BoxCollider>().enabled = true;
                GetComponent<MeshRenderer>().enabled = true;
                hasBeenSet = true;

                transform.localScale = Vector3.zero;

                transform.DOScale(1f, 0.25f);
            }
        }
    }
}
