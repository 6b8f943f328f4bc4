/*
 * Holds one persistent set of white and red digit sprites. Each list is built by appending the
 * resource manager's three sprite arrays in order 1, 2, 3. Lookups add the localize manager's
 * offset to the requested index and clamp anything past the end to the last sprite. Awake reads
 * ResourceManager.Instance directly, so that instance must already exist.
 */
using System.Collections.Generic;
using UnityEngine;

public class BitmapFontManager : MonoBehaviour
{
    static BitmapFontManager instance;
    public static BitmapFontManager Instance
    {
        get { return instance; }
    }

    public List<Sprite> whiteNumberSprites;
    public List<Sprite> redNumberSprites;

    public Sprite[] whiteNumberSprites1;
    public Sprite[] redNumberSprites1;
    public Sprite[] whiteNumberSprites2;
    public Sprite[] redNumberSprites2;
    public Sprite[] whiteNumberSprites3;
    public Sprite[] redNumberSprites3;

    void Awake()
    {
        // A second copy destroys itself and returns before reading any sprites, so only the first
        // instance's lists are filled.
        if (instance)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        whiteNumberSprites1 = ResourceManager.Instance.whiteNumberSprites1;
        whiteNumberSprites2 = ResourceManager.Instance.whiteNumberSprites2;
        whiteNumberSprites3 = ResourceManager.Instance.whiteNumberSprites3;
        foreach (var item in whiteNumberSprites1)
        {
            // Appends after whatever the serialized list already holds, so entries set in the
            // inspector come first.
            whiteNumberSprites.Add(item);
        }
        foreach (var item in whiteNumberSprites2)
        {
            whiteNumberSprites.Add(item);
        }
        foreach (var item in whiteNumberSprites3)
        {
            whiteNumberSprites.Add(item);
        }

        redNumberSprites1 = ResourceManager.Instance.redNumberSprites1;
        redNumberSprites2 = ResourceManager.Instance.redNumberSprites2;
        redNumberSprites3 = ResourceManager.Instance.redNumberSprites3;
        foreach (var item in redNumberSprites1)
        {
            redNumberSprites.Add(item);
        }
        foreach (var item in redNumberSprites2)
        {
            redNumberSprites.Add(item);
        }
        foreach (var item in redNumberSprites3)
        {
            redNumberSprites.Add(item);
        }
        DontDestroyOnLoad(gameObject);
    }

    public Sprite GetWhiteSprite(int index)
    {
        // Example: offset 10 and index 3 give 13; with only 12 sprites, the last one (index 11) is
        // returned.
        int targetIndex = LocalizeManager.instance.bitmapFontNum + index;
        if (targetIndex >= whiteNumberSprites.Count)
            return whiteNumberSprites[whiteNumberSprites.Count - 1];
        else
            return whiteNumberSprites[targetIndex];
    }

    public Sprite GetRedSprite(int index)
    {
        // Uses the same offset and clamping as the white lookup.
        int targetIndex = LocalizeManager.instance.bitmapFontNum + index;
        if (targetIndex >= redNumberSprites.Count)
            return redNumberSprites[redNumberSprites.Count - 1];
        else
            return redNumberSprites[targetIndex];
    }
}
