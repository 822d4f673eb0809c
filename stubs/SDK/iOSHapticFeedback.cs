// Stand-in for the iOS haptic feedback plug-in (a device): prints each feedback it is asked for.
using UnityEngine;

public class iOSHapticFeedback : MonoBehaviour
{
    public enum iOSFeedbackType { SelectionChange, ImpactLight, ImpactMedium, ImpactHeavy, Success, Warning, Failure, None }

    static iOSHapticFeedback instance;
    public static iOSHapticFeedback Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject("iOSHapticFeedback");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<iOSHapticFeedback>();
            }
            return instance;
        }
    }

    public void Trigger(iOSFeedbackType feedbackType) => Debug.Log("Haptic: " + feedbackType);
}
