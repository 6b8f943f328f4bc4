using UnityEngine;

/// <summary>
/// Shows the lock over the box slots that are locked.
/// </summary>
public class CheckLocked : MonoBehaviour
{
    private static CheckLocked instance;
    public static CheckLocked Instance { get { return instance; } }

    public GameObject[] lockObjects;

    void Awake()
    {
        instance = this;
        UpdateLock(0, DataObtainBox.IsLocked6thSlot);
    }

    public void UpdateLock(int index, bool isLocked)
    {
        lockObjects[index].SetActive(isLocked);
    }
}
