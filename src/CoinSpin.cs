/*
 * Spawns the shared coin expansion object as a child and hides this object's own mesh, then spins
 * it around the world up axis every frame.
 */
using UnityEngine;

public class CoinSpin : MonoBehaviour
{
    public bool Reversed = false;

    void Start()
    {
        GameObject.Instantiate(LevelsPlayerController.instance.coinExpansion, transform);
        GetComponent<MeshRenderer>().enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (!Reversed)
        {
            // Turns at 100 degrees per second whatever the frame rate, and Reversed flips the
            // sign.
            transform.Rotate(Vector3.up * Time.deltaTime * 100, Space.World);
        }
        else
        {
            transform.Rotate(Vector3.up * Time.deltaTime * -100, Space.World);
        }
    }
}
