using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One mounting slot of the rune screen; it shows the rune mounted in its slot, or nothing.
/// </summary>
public class RuneMounting : MonoBehaviour
{
    public int slotIndex;
    public Image icon;
    public Text nameText;

    public void UpdateUi()
    {
        DataObtainRune mounted = null;
        foreach (DataObtainRune rune in RuneManager.dataObtainRuneList)
        {
            if (rune.moutingIndex == slotIndex)
                mounted = rune;
        }
        icon.enabled = mounted != null;
        icon.sprite = mounted == null ? null : mounted.sprite;
        nameText.text = mounted == null ? string.Empty : mounted.name;
    }
}
