/*
 * Draws seven stacked IMGUI buttons, 60 pixels apart, for feedback types 0 to 6; clicking one
 * triggers that iOS haptic feedback.
 */
using UnityEngine;

public class iOSHapticFeedbackExample: MonoBehaviour
{
    void OnGUI()
    {
        for( int i = 0; i < 7; i++ )
        {
            if( GUI.Button( new Rect( 0f, i * 60, 300f, 50f ), "Trigger " + (iOSHapticFeedback.iOSFeedbackType) i ) )
                iOSHapticFeedback.Instance.Trigger( (iOSHapticFeedback.iOSFeedbackType) i );
        }
    }
}
