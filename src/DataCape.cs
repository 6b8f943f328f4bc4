/*
 * Holds a static table of cape rows parsed from tab-separated text and pairs each row with a
 * sprite from the resource manager's cape pack. Load must run before Count, GetAt, NormalSprite or
 * GetRandomOptionForZ, since they all read the lists it fills. The skill-name properties defer to
 * the equipped mask or glove for attribute indexes 6 and 7. Static helpers give
 * per-challenge-level min and max stat windows, and GetCapeLevel maps a distinct value onto a
 * 0–300 scale.
 */
using UnityEngine;
using System.Collections.Generic;

public class DataCape {
	public readonly int index;
	public readonly string name;
	public readonly string info;
	public readonly string skillname = string.Empty;
	
	public readonly float minDistinctValue;
	public readonly float maxDistinctValue;
	public readonly int capeAttributeIndex;
	public readonly Sprite sprite;

	private static List<DataCape> _list;
	private static Sprite[] _sprites;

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
	private const int RANGE = 5;
	


	/// <summary>
	/// Columns are index, name, info, skill name, min and max distinct value, then attribute index.
	/// The row's own index selects its sprite, so the pack needs an entry at that position.
	/// </summary>
	private DataCape(string[] row) {
		index = int.Parse(row[0]);
		name = row[1];
		info = row[2];

		skillname = row[3];

		minDistinctValue = float.Parse(row[4], System.Globalization.CultureInfo.InvariantCulture);
		maxDistinctValue = float.Parse(row[5], System.Globalization.CultureInfo.InvariantCulture);
		capeAttributeIndex = int.Parse(row[6]);
		sprite = _sprites[index];
	}

	/// <summary>
	/// Attribute 6 takes the skill name from the mask in use and 7 from the glove in use; with none
	/// in use, or any other attribute, the cape's own skill name is returned.
	/// </summary>
	public string SkillName {
		get {

			if(capeAttributeIndex == 6) {
				DataObtainMask mask = DataObtainMask.UsedMask();
				if(mask!=null) {
					return mask.Data.skillname;
				}
				else {
					return skillname;
				}
			}
			else if(capeAttributeIndex == 7) {
				DataObtainGlove glove = DataObtainGlove.UsedGlove();
				if(glove!=null) {
					return glove.Data.skillname;
				}
				else {
					return skillname;
				}
			}
			else {

				return skillname;
			}
		}
	}

	/// <summary>
	/// Yields a name only when attribute 6 or 7 has a used mask or glove that is a Z variant,
	/// reading its Z data; every other case returns empty.
	/// </summary>
	public string SkillNameForZ {
		get {			

			if(capeAttributeIndex == 6) {
				DataObtainMask mask = DataObtainMask.UsedMask();
				if(mask!=null) {
					if(mask.isZMask) {
						return mask.DataForZ.skillname;
					}
					else {
						return string.Empty;
					}
				}
				else {
					return string.Empty;
				}
			}
			else if(capeAttributeIndex == 7) {
				DataObtainGlove glove = DataObtainGlove.UsedGlove();
				if(glove!=null) {
					if(glove.isZGlove) {
						return glove.DataForZ.skillname;
					}
					else {
						return string.Empty;
					}
				}
				else {
					return string.Empty;
				}
			}
			else {
				return string.Empty;
			}
		}
	}

	/// <summary>
	/// The last sprite in the pack lies outside the per-index sprites.
	/// </summary>
	public static Sprite NormalSprite {
		get {
			return _sprites[_sprites.Length-1];
		}
	}

	public static int Count { get { return _list.Count; } }

	/// <summary>
	/// Each call replaces the list, and parsing stops at the first empty line, so rows after a
	/// blank line are ignored.
	/// </summary>
	public static void Load(string text) {
		string[] lines = text.Split('\n');
		_list = new List<DataCape>();
		_sprites = ResourceManager.Instance.capePack;
		for(int i=0; i<lines.Length; i++) {
			if(lines[i].Equals(string.Empty)) break;
			string[] row = lines[i].Split('\t');
			DataCape tmp = new DataCape(row);
			_list.Add(tmp);
		}
	}

	/// <summary>
	/// The window runs from four levels below to six above, scaled by the challenge count. With
	/// Count 100 and lv 50, min = 1.5 + 43.5*46/100 = 21.51 and max = 1.5 + 43.5*56/100 = 25.86; at
	/// lv 0 the min goes negative and is clamped to 1.5.
	/// </summary>
	public static float MinDamageByChallengeLevel(int lv) {
		float range = maxDamage-minDamage;
		return Mathf.Max(minDamage, minDamage + range * (lv-RANGE+1) / DataChallenge.Count);
	}
	public static float MaxDamageByChallengeLevel(int lv) {
		float range = maxDamage-minDamage;
		return Mathf.Min(maxDamage, minDamage + range * (lv+RANGE+1) / DataChallenge.Count);
	}

	/// <summary>
	/// Same window formula as damage, applied to the critical rate bounds.
	/// </summary>
	public static float MinCriRateChallengeLevel(int lv) {
		float range = maxCriRate-minCriRate;
		return Mathf.Max(minCriRate, minCriRate + range * (lv-RANGE+1) / DataChallenge.Count);
	}
	public static float MaxCriRateByChallengeLevel(int lv) {
		float range = maxCriRate-minCriRate;
		return Mathf.Min(maxCriRate, minCriRate + range * (lv+RANGE+1) / DataChallenge.Count);
	}

	public static float MinCriDamageChallengeLevel(int lv) {
		float range = maxCriDamage-minCriDamage;
		return Mathf.Max(minCriDamage, minCriDamage + range * (lv-RANGE+1) / DataChallenge.Count);
	}
	public static float MaxCriDamageByChallengeLevel(int lv) {
		float range = maxCriDamage-minCriDamage;
		return Mathf.Min(maxCriDamage, minCriDamage + range * (lv+RANGE+1) / DataChallenge.Count);
	}

	public static float MinCoinRateChallengeLevel(int lv) {
		float range = maxCoinRate-minCoinRate;
		return Mathf.Max(minCoinRate, minCoinRate + range * (lv-RANGE+1) / DataChallenge.Count);
	}
	public static float MaxCoinRateByChallengeLevel(int lv) {
		float range = maxCoinRate-minCoinRate;
		return Mathf.Min(maxCoinRate, minCoinRate + range * (lv+RANGE+1) / DataChallenge.Count);
	}

	public static float MinExpRateChallengeLevel(int lv) {
		float range = maxExpRate-minExpRate;
		return Mathf.Max(minExpRate, minExpRate + range * (lv-RANGE+1) / DataChallenge.Count);
	}
	public static float MaxExpRateByChallengeLevel(int lv) {
		float range = maxExpRate-minExpRate;
		return Mathf.Min(maxExpRate, minExpRate + range * (lv+RANGE+1) / DataChallenge.Count);
	}

	public static float MinMoveSpeedChallengeLevel(int lv) {
		float range = maxMoveSpeed-minMoveSpeed;
		return Mathf.Max(minMoveSpeed, minMoveSpeed + range * (lv-RANGE+1) / DataChallenge.Count);
	}
	public static float MaxMoveSpeedByChallengeLevel(int lv) {
		float range = maxMoveSpeed-minMoveSpeed;
		return Mathf.Min(maxMoveSpeed, minMoveSpeed + range * (lv+RANGE+1) / DataChallenge.Count);
	}

	/// <summary>
	/// Random.Range excludes its upper bound, so draws fall in 0..Count-1; an excludeIndex outside
	/// that range never matches, so the first draw is kept.
	/// </summary>
	public static int GetRandomOptionForZ(int excludeIndex) {
		int num;
		do {
			num = Random.Range(0, _list.Count);
		}while(excludeIndex==num);
		return num;
	}

	public static DataCape GetAt(int index) {
		return _list[index];
	}

	/// <summary>
	/// Each level scales the value by 0.9523 before it is normalised between the min and max
	/// distinct values. With min 10, max 20, value 18 and lv 1: 18*0.9523 = 17.14, (7.14/10)*300 =
	/// 214.2, truncated to 214.
	/// </summary>
	public int GetCapeLevel(float _distinctValue, int lv) {
		for(int i=0; i<lv; i++) {
			_distinctValue *= 0.9523f;
		}
		return Mathf.Clamp((int)(((_distinctValue-minDistinctValue)/(maxDistinctValue-minDistinctValue))*300), 0, 300);
	}
}
