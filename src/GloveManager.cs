using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The glove screen; it counts the owned gloves again when one is added.
/// </summary>
public class GloveManager : MonoBehaviour
{
    private static GloveManager instance;
    public static GloveManager Instance { get { return instance; } }

    public Text countText;

    void Awake()
    {
        instance = this;
    }

    public void Add()
    {
        countText.text = DataObtainGlove.Count + " / " + DataObtainGlove.MaxCount;
    }
}
