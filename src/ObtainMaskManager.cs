using UnityEngine;

/// <summary>
/// Opens a box: rolls what comes out, adds it to the owned gear, charges and saves, then shows it.
/// </summary>
public class ObtainMaskManager : MonoBehaviour
{
    private static ObtainMaskManager instance;
    public static ObtainMaskManager Instance { get { return instance; } }

    void Awake()
    {
        instance = this;
    }

    public void Open(DataObtainBox box, bool flag)
    {
    }

    public void OpenCallback()
    {
    }
}
