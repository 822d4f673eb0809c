using UnityEngine;
     
//this should be renamed to something else, but it could also apply to spinners or anything similar; keepin' it simple
public class TimedToggleSpline : MonoBehaviour {

    private MeshCollider mc;
    private MeshRenderer mr;
    public bool SetOffset;

    void Start ()
    {
        mc = GetComponent<MeshCollider>();
        mr = GetComponent<MeshRenderer>();
    }

    private void FixedUpdate()
    {
        // Four-second cycle on fixed time. Without offset the piece is off from 0.5 to 1.5 s, with
        // offset from 2.5 to 3.5 s, so a paired piece is never off at the same time.
        float timer = Time.fixedTime % 4f;
        if (SetOffset)
        {
            if (timer < 2.5f || timer > 3.5f)
            {
                // Collider and renderer switch together, so the piece is solid exactly when it is
                // visible.
                mc.enabled = true;
                mr.enabled = true;
            }
            else
            {
                mc.enabled = false;
                mr.enabled = false;
            }
        }
        else
        {
            if (timer > 1.5f || timer < .5f)
            {
                mc.enabled = true;
                mr.enabled = true;
            }
            else
            {
                mc.enabled = false;
                mr.enabled = false;
            }
        }
    }
}
