/*
 * Provides a public method that hides this cloud by deactivating its game object.
 */
using UnityEngine;

public class CloudUnit : MonoBehaviour
{
    public void SetFalse()
	{
		gameObject.SetActive(false);
	}
}
