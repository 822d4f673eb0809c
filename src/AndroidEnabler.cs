using UnityEngine;

public class AndroidEnabler : MonoBehaviour
{
    void Awake(){
        // Done in Awake so it happens before any Start call.
        this.gameObject.SetActive(true);
    }

    void Start ()
    {
    }
    
    // Update is called once per frame
    void Update ()
    {
    }
}
