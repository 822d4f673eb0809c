using System.Collections.Generic;
using UnityEngine;

public class HapticManager : MonoBehaviour
{
    /// <summary>
    /// Static and set only by Start, never cleared: false before any instance starts, then true for
    /// the process once a listed model matches.
    /// </summary>
    static bool hapticSupported = false;
    List<string> supportedHapticDevices = new List<string>{"iPhone9,1","iPhone9,3","iPhone9,2","iPhone9,4","iPhone10,1","iPhone10,4",
                                                        "iPhone10,2","iPhone10,5","iPhone10,3","iPhone10,6"};

    
    // Start is called before the first frame update
    void Start()
    {
        if (supportedHapticDevices.Contains(SystemInfo.deviceModel))
        {
            hapticSupported = true;
        }

    }

    public static bool IsHapticSupported()
    {

        return hapticSupported;

    }

    // Update is called once per frame
    void Update()
    {

    }
}
