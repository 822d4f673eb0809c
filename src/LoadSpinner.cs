using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSpinner : MonoBehaviour {
    RectTransform rt;
    // Use this for initialization
    void Start () {
        rt = GetComponent<RectTransform>();
    }
	
	// Update is called once per frame
	void Update () {
        // Turns clockwise at 200 degrees per second, independent of frame rate.
        rt.Rotate(0, 0f, -200f * Time.deltaTime);
    }
}
