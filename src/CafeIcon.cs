/*
 * Opens the link stored in Const.CafeURL when invoked.
 */
using UnityEngine;

public class CafeIcon : MonoBehaviour
{
	public void CafeUrlOpen()
	{
		Application.OpenURL(Const.CafeURL);
	}
}
