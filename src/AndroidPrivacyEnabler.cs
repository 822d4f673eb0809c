/*
 * Shows this object at start only when the GDPR helper reports that GDPR applies, and hides it
 * otherwise.
 */
using UnityEngine;

public class AndroidPrivacyEnabler : MonoBehaviour
{
    void Start()
    {
        if (GDPRHelper.instance.IsGdprApplicable())
        {
            this.gameObject.SetActive(true);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
