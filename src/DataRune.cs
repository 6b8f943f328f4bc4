using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One rune of the catalogue: id (the name the effects look for), name, type (its mounting slot),
/// an info text with {0} for the value, and per grade the lowest and highest value.
/// </summary>
public class DataRune
{
    public static int indexCount = 0;

    public readonly int index;
    public readonly string id;
    public readonly string name;
    public readonly int type;
    public readonly string info;
    public readonly float[] minValue;
    public readonly float[] maxValue;
    public readonly Sprite sprite;

    public DataRune(object json, Sprite sprite)
    {
        Dictionary<string, object> dic = json as Dictionary<string, object>;
        index = indexCount++;
        id = dic["id"].ToString();
        name = dic["name"].ToString();
        type = System.Convert.ToInt32(dic["type"]);
        info = dic["info"].ToString();
        minValue = ToFloats(dic["min"]);
        maxValue = ToFloats(dic["max"]);
        this.sprite = sprite;
    }

    private static float[] ToFloats(object list)
    {
        List<object> values = list as List<object>;
        float[] result = new float[values.Count];
        for (int i = 0; i < values.Count; i++)
            result[i] = System.Convert.ToSingle(values[i]);
        return result;
    }
}
