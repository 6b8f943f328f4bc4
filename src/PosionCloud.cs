/*
 * Releases pooled poison clouds from the child animators one at a time, 50 by default, then
 * destroys the whole object. Every 0.3 seconds an inactive cloud is switched on and its "Cloud"
 * animation restarted. A cloud that is still active makes the coroutine retry the same slot
 * without counting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PosionCloud : MonoBehaviour
{
	public Animator[] Clouds;
    AttackMulti[] attacks;

	int poolIndex = 0;
    Coroutine poisonCor;

	void Awake()
	{
		Clouds = GetComponentsInChildren<Animator>(true);
	}

	public void Start()
	{
        StartPoisionCloud();
    }

	IEnumerator StartPoisionCloudCoroutine(int num)
	{
        while (num > 0)
        {
            if (Clouds[poolIndex].gameObject.activeInHierarchy == false)
			{
                if (poolIndex % 4 == 0)
                    GameManager.Instance.audioPoisonCloud.Play();

                Clouds[poolIndex].gameObject.SetActive(true);
				Clouds[poolIndex].Play("Cloud", 0, 0f);
				poolIndex++;
				poolIndex %= Clouds.Length;
				num--;
			}
			
			yield return new WaitForSeconds(0.3f);
		}

        poisonCor = null;
        Destroy(gameObject);
	}


    public void StartPoisionCloud(int cloudCount = 50, string addPowerSkillName = null, float etcRate = 1.0f)
    {
        if (addPowerSkillName != null)
        {
            attacks = GetComponentsInChildren<AttackMulti>(true);
            for (int i = 0; i < attacks.Length; ++i)
            {
                var att = attacks[i];
                att.skillNames.Add(addPowerSkillName);
                att.etc_rate = etcRate;
            }
        }

        // A call made before Start, such as right after instantiation, starts the run first, so
        // Start's default call keeps that caller's count; later calls still append the skill name
        // again.
        if (poisonCor == null)
        {
            poisonCor = StartCoroutine(StartPoisionCloudCoroutine(cloudCount));
        }

    }
}
