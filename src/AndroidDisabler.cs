using UnityEngine;

public class AndroidDisabler : MonoBehaviour
{
    /// <summary>
    /// Start runs only if the object begins active, then hides it.
    /// </summary>
    void Start()
    {
        this.gameObject.SetActive(false);
    }
    
    // Update is called once per frame
    void Update()
    {
    }
}
