/*
 * Attaches the canvas to the main camera and shows background sprite (map index modulo ten), so
 * index 23 uses sprite 3.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundCanvas : MonoBehaviour
{
    public Image image;

    // Use this for initialization
    void Start()
    {
        GetComponent<Canvas>().worldCamera = Camera.main;
        image.sprite = ResourceManager.Instance.BackgroundImgs[DataMap.CurrentMap.index % 10];
    }
}
