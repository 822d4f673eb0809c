using UnityEngine;

/// <summary>
/// Endless mode's ball (PlayScene), the counterpart of StagePlayerController.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public static PlayerController instance;

    /// <summary>
    /// 0 none, 1 left, 2 right, as in StagePlayerController.
    /// </summary>
    public static int MovementCode;

    public float rotationAngle = 0;

    void Awake()
    {
        instance = this;
    }
}
