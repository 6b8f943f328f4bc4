using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RuneEffectManager : MonoBehaviour
{
	//싱글톤
	private static RuneEffectManager instance;
	public static RuneEffectManager Instance {
		get {
			return instance;
		}
	}

	//룬 이름
	private const string RuneNameFightTime1 = "전투태세1";
	private const string RuneNameFightTime2 = "전투태세2";
	private const string RuneNameCompletedFightTime = "완성된전투태세";

	//효과값
	public float coolEff = 1f; 
 
	//5개 룬 장착배열
	private DataObtainRune[] mountingArr = new DataObtainRune[5];
	
	private void Awake()
	{
		// A second copy destroys itself, so Instance keeps pointing at the first one.
		if (instance)
		{
			Destroy(gameObject);
			return;
		}

		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	//룬배열에 장착된 룬 데이터 직접넣기
	public void SettingMountingData(List<DataObtainRune> dataObtainRuneList)
	{
		// A fresh array drops runes that are no longer mounted. moutingIndex -1 means unmounted,
		// any other value must be 0 to 4, and a repeated index keeps the last rune.
		mountingArr = new DataObtainRune[5];
		for (int i = 0; i < dataObtainRuneList.Count; i++)
		{
			if (dataObtainRuneList[i].moutingIndex != -1)
				mountingArr[dataObtainRuneList[i].moutingIndex] = dataObtainRuneList[i];
		}

		//룬 정보상 효과에 의한 재사용시간 감소 효과 값 셋팅하기
		SettingCoolEff();
	}

	//룬 정보상 효과에 의한 재사용시간 감소 효과 값 셋팅하기
	public void SettingCoolEff()
	{
		float sum = 0f;

		// An empty slot adds 20, so a single empty skill slot keeps the sum at 15 or more and
		// blocks the slot 1 bonus.
		for (int i = 0; i < 5; i++)
		{
			//있으면
			if (DataSkill.UsedSkillAt(i) != null)
				sum += DataSkill.UsedSkillAt(i).CurrentCooldown;
			//비어있으면 20 더해
			else
				sum += 20f;
		}

		// Reset before multiplying so repeated calls do not compound.
		coolEff = 1f;

		//15초미만이면
		if (sum < 15f)
		{
			coolEff *= GetRuneEff(1, RuneNameFightTime1.GetHashCode());
		}

		//장착된 룬 3개 순서대로 전투태세1 전투태세2 완성된 전투태세 이면
		if (GetRuneName(1).Equals(RuneNameFightTime1) &&
		    GetRuneName(2).Equals(RuneNameFightTime2) &&
		    GetRuneName(3).Equals(RuneNameCompletedFightTime))
		{
			// Both bonuses multiply, for example slot 1 value 0.2 and slot 3 value 0.1 give 1.2 ×
			// 1.1 = 1.32.
			coolEff *= GetRuneEff(3, RuneNameCompletedFightTime.GetHashCode());
		}
	}

	//효과값
	public float GetRuneEff(int type, int skillIdHash)
	{
		// Returns 1 (no change) when the slot is empty or holds a different rune.
		if (mountingArr[type] != null)
		{
			if (skillIdHash.Equals(mountingArr[type].runeData.id.GetHashCode()))
				return 1 + mountingArr[type].realValue;
			return 1;
		}
		return 1;
	}

	//해당 스킬룬 이름기암
	public string GetRuneName(int type)
	{
		// The empty string lets callers use Equals without a null check.
		if (mountingArr[type] == null)
			return string.Empty;
		return mountingArr[type].runeData.id;
	}
	
	//해당 스킬룬 진짜이름
	public string GetRuneRealName(int type)
	{
		if (mountingArr[type] == null)
			return string.Empty;
		return mountingArr[type].runeData.name;
	}

}
