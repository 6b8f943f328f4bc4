using UnityEngine;

public class TimeCheckManager : MonoBehaviour
{
    /// <summary>
    /// Whole seconds since the game started, on real time.
    /// </summary>
    public static int realtimeSinceStartup
    {
        get { return (int)Time.realtimeSinceStartup; }
    }
}
