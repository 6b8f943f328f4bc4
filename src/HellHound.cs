/*
 * Awake caches the AudioSource on the child named "waguwagu" so that WaguPlay can play it;
 * SetFalse hides the object.
 */
using UnityEngine;

public class HellHound : MonoBehaviour
{
	AudioSource waguwagu;

	void Awake()
	{
		waguwagu = transform.Find("waguwagu").GetComponent<AudioSource>();
	}

	public void SetFalse()
	{
		gameObject.SetActive(false);
	}

	public void WaguPlay()
	{
		waguwagu.Play();
	}
}
