/*
 * Shows the failure screen. Set or SetClan writes a title followed by a localized word, and Open
 * enables the Canvas and Animator cached in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class FailCanvas : MonoBehaviour
{
	public Text						uiTitle;
			
	private Animator						anim;
	private Canvas							canvas;

	
	// MARK : Awake
	void Awake()
	{
		this.anim = GetComponent<Animator>();
		this.canvas = GetComponent<Canvas>();
	}		
	
	public void Set(string title)
	{
		uiTitle.text = string.Format("{0} {1}", title, LocalizeManager.instance.GetString(93));
	}
	
	public void SetClan(string title)
	{
		// This differs from Set only in the id of the localized string that is appended.
		uiTitle.text = string.Format("{0} {1}", title, LocalizeManager.instance.GetString(7));
	}
	
	// MARK : Start
	public void Open()
	{
		this.canvas.enabled = true;
		this.anim.enabled = true;
	}
}
