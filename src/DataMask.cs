/*
 * Loads mask rows from tab-separated text, pairing each with a sprite from the resource pack, and
 * gives the stat windows a mask can roll at a given challenge level. Each Min/Max pair places the
 * level linearly across the span between a stat's constants, scaled by DataChallenge.Count, and
 * clamps to that span. GetMaskLevel turns a rolled distinct value into a level from 0 to 300
 * against the mask's own range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DataMask
{
    public readonly int index;
    public readonly string name;
    public readonly string info;
    public readonly string skillname = string.Empty;
    public readonly float minDistinctValue;
    public readonly float maxDistinctValue;

    public readonly Sprite sprite;

    static List<DataMask> _list;
    static Sprite[] _sprites;


    DataMask(string[] row)
    {
        index = int.Parse(row[0]);
        name = row[1];
        info = row[2];
        skillname = row[3];
        // Invariant culture keeps "1.5" parsing the same under any device locale.
        minDistinctValue = float.Parse(row[4], System.Globalization.CultureInfo.InvariantCulture);
        maxDistinctValue = float.Parse(row[5], System.Globalization.CultureInfo.InvariantCulture);

        
        // Sprite slot 0 is the plain sprite returned by NormalSprite, so mask N uses slot N + 1;
        // Load sets _sprites before constructing rows because this line needs it.
        sprite = _sprites[index + 1];
    }

    public static Sprite NormalSprite
    {
        get
        {
            return _sprites[0];
        }
    }

    public static int Count
    {
        get
        {
            return _list.Count;
        }
    }

    public static void Load(string text)
    {
        string[] lines = text.Split('\n');

        _list = new List<DataMask>();
        _sprites = ResourceManager.Instance.maskPack;

        for (int i = 0; i < lines.Length; i++)
        {
            // Parsing stops at the first empty line; each row needs at least six tab fields.
            if (lines[i].Equals(string.Empty)) break;
            string[] datas = lines[i].Split('\t');

            DataMask mask = new DataMask(datas);
            _list.Add(mask);
        }
    }


    public const float minDamage = 1.5f;
    public const float maxDamage = 45f;

    public const float minCriDamage = 1.5f;
    public const float maxCriDamage = 45f;

    public const float minCriRate = 0.05f;
    public const float maxCriRate = 0.5f;

    public const float minCoinRate = 1.2f;
    public const float maxCoinRate = 21f;

    public const float minExpRate = 1.2f;
    public const float maxExpRate = 21f;

    public const float minMoveSpeed = 1.4f;
    public const float maxMoveSpeed = 4f;

    /// <summary>
    /// The low end of each window is placed at lv - 4 steps and the high end at lv + 6 steps of the
    /// span.
    /// </summary>
    const int RANGE = 5;

    public static float MinDamageByChallengeLevel(int lv)
    {
        float interval = maxDamage - minDamage;
        // With DataChallenge.Count 100 and lv 20, interval 43.5 gives a minimum of 1.5 + 43.5 * 16
        // / 100 = 8.46 and a matching maximum of 1.5 + 43.5 * 26 / 100 = 12.81; below lv 4
        // Mathf.Max holds the minimum at minDamage.
        return Mathf.Max(minDamage, minDamage + interval * (lv - RANGE + 1) / (DataChallenge.Count));
    }

    public static float MaxDamageByChallengeLevel(int lv)
    {
        float interval = maxDamage - minDamage;
        // Mathf.Min holds the top at maxDamage once lv + 6 reaches DataChallenge.Count.
        return Mathf.Min(maxDamage, minDamage + interval * (lv + RANGE + 1) / (DataChallenge.Count));
    }


    public static float MinCriRateChallengeLevel(int lv)
    {
        float interval = maxCriRate - minCriRate;
        return Mathf.Max(minCriRate, minCriRate + interval * (lv - RANGE + 1) / DataChallenge.Count);
    }
    public static float MaxCriRateByChallengeLevel(int lv)
    {
        float interval = maxCriRate - minCriRate;
        return Mathf.Min(maxCriRate, minCriRate + interval * (lv + RANGE + 1) / DataChallenge.Count);
    }

    public static float MinCriDamageChallengeLevel(int lv)
    {
        float interval = maxDamage - minDamage;
        return Mathf.Max(minDamage, minDamage + interval * (lv - RANGE + 1) / (DataChallenge.Count));
    }

    public static float MaxCriDamageByChallengeLevel(int lv)
    {
        float interval = maxDamage - minDamage;
        return Mathf.Min(maxDamage, minDamage + interval * (lv + RANGE + 1) / (DataChallenge.Count));
    }

    public static float MinCoinRateChallengeLevel(int lv)
    {
        float interval = maxCoinRate - minCoinRate;
        return Mathf.Max(minCoinRate, minCoinRate + interval * (lv - RANGE + 1) / (DataChallenge.Count));
    }

    public static float MaxCoinRateByChallengeLevel(int lv)
    {
        float interval = maxCoinRate - minCoinRate;
        return Mathf.Min(maxCoinRate, minCoinRate + interval * (lv + RANGE + 1) / (DataChallenge.Count));
    }

    public static float MinExpRateChallengeLevel(int lv)
    {
        float interval = maxExpRate - minExpRate;
        return Mathf.Max(minExpRate, minExpRate + interval * (lv - RANGE + 1) / (DataChallenge.Count));
    }

    public static float MaxExpRateByChallengeLevel(int lv)
    {
        float interval = maxExpRate - minExpRate;
        return Mathf.Min(maxExpRate, minExpRate + interval * (lv + RANGE + 1) / (DataChallenge.Count));
    }

    public static float MinMoveSpeedChallengeLevel(int lv)
    {
        float interval = maxMoveSpeed - minMoveSpeed;
        return Mathf.Max(minMoveSpeed, minMoveSpeed + interval * (lv - RANGE + 1) / (DataChallenge.Count));
    }

    public static float MaxMoveSpeedByChallengeLevel(int lv)
    {
        float interval = maxMoveSpeed - minMoveSpeed;
        return Mathf.Min(maxMoveSpeed, minMoveSpeed + interval * (lv + RANGE + 1) / (DataChallenge.Count));
    }


    public static int GetRandomOptionForZ(int excludeIndex)
    {
        int getSample;
        do
        {
            // Draws a uniform index from 0 to Count - 1 and redraws whenever it equals
            // excludeIndex.
            getSample = UnityEngine.Random.Range(0, _list.Count);
        } while (excludeIndex == getSample);
        return getSample;
    }

    public static DataMask GetAt(int index)
    {
        return _list[index];
    }

    public int GetMaskLevel(float _distinctValue, int lv)
    {
        // Each level multiplies the value by 0.9523, so lv 2 turns 10 into about 9.069 before
        // scaling.
        for (int i = 0; i < lv; i++)
        {
            _distinctValue *= 0.9523f;
        }

        // The value is placed within the mask's min-to-max range and scaled to 0-300, clamped at
        // both ends; with a range of 5 to 15, 9.069 gives 4.069 / 10 * 300 = 122 after truncation.
        return Mathf.Clamp((int)((_distinctValue - minDistinctValue) / (maxDistinctValue - minDistinctValue) * 300), 0, 300);
    }
}
