/*
 * Keeps a static list of enabled FireUnit instances so FirewalkNumber can report how many are
 * active. Each instance joins the list on enable and leaves it on disable.
 */
using UnityEngine;
using System.Collections.Generic;

public class FireUnit : MonoBehaviour
{
    private static List<FireUnit> firewalkList = new List<FireUnit>();

	public static int FirewalkNumber
	{
		get
		{
			return firewalkList.Count;
		}
	}

	void OnEnable()
	{
		// Destroyed objects compare equal to null in Unity, so stale entries are pruned here.
		// Walking backwards keeps RemoveAt from skipping items.
		for (int i = firewalkList.Count - 1; i >= 0; i--)
		{
			if (firewalkList[i] == null)
			{
				firewalkList.RemoveAt(i);
			}
		}
        if (firewalkList.Contains(this) == false)
        {
            firewalkList.Add(this);
        }
	}

	void OnDisable()
	{
		firewalkList.Remove(this);
    }


	public void DestroyUnit()
	{
		Destroy(gameObject);
	}
}
