using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the seconds left.
/// </summary>
public class CountDownText : MonoBehaviour
{
    public Text text;

    public void SetText(int value)
    {
        text.text = value.ToString();
    }
}
