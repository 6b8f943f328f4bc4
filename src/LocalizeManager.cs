using System.Collections.Generic;
using ScottGarland;
using UnityEngine;

/// <summary>
/// The game's strings, one table of id and text, and the number formats the screens use.
/// </summary>
public class LocalizeManager : MonoBehaviour
{
    public static LocalizeManager instance;

    public SystemLanguage currentLanguage = SystemLanguage.English;
    /// <summary>Where BitmapFontManager's digits start in its joined sprite sets: 0, 10 or 20.</summary>
    public int bitmapFontNum = 0;

    private Dictionary<int, string> strings = new Dictionary<int, string>();

    void Awake()
    {
        if (instance)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        currentLanguage = Application.systemLanguage;
        Load(Resources.Load<TextAsset>("Strings").text);
    }

    /// <summary>
    /// Rows are id, a tab, then the text; "\n" in the text stands for a line break.
    /// </summary>
    public void Load(string text)
    {
        strings = new Dictionary<int, string>();
        string[] lines = text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            int tab = lines[i].IndexOf('\t');
            if (tab < 1)
                continue;
            strings[int.Parse(lines[i].Substring(0, tab))] = lines[i].Substring(tab + 1).Replace("\\n", "\n");
        }
    }

    public string GetString(int index)
    {
        string text;
        return strings.TryGetValue(index, out text) ? text : string.Empty;
    }

    public static string GetNumText(long value)
    {
        return value.ToString("N0");
    }

    public static string GetNumText(float value)
    {
        return value.ToString("N0");
    }

    public static string GetNumText(BigInteger value)
    {
        return System.Numerics.BigInteger.Parse(value.ToString()).ToString("N0");
    }
}
