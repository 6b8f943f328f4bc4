/*
 * Shows a rune-making info panel: Open enables the canvas and fills its texts and image from one
 * DataObtainRune, and Quit hides the canvas again.
 */
using UnityEngine;
using UnityEngine.UI;

public class RuneInfo : MonoBehaviour {
	[SerializeField]
	private Text runeNameAndGradeText, runeTypeText, runeInfoText, needDiaText, needMaskTokenText, needRuneText, runeGradeInBtnText, iconGradeText;
	[SerializeField]
	private Image runeImg;

	public Button makeBtn;

	/// <summary>
	/// Holds the rune passed to the latest Open call and stays null until the first one.
	/// </summary>
	DataObtainRune data;

	public Canvas runeInfoCanvas;

	public void Quit () {
		runeInfoCanvas.enabled = false;
	}

	public void Open (DataObtainRune data) {
		runeInfoCanvas.enabled = true;
		this.data = data;

		runeImg.sprite = data.sprite;
		runeNameAndGradeText.text = string.Format ("{0} : {1} {2}", LocalizeManager.instance.GetString(481), data.name, data.GradeText ());
		runeTypeText.text = string.Format ("{0} : {1}", LocalizeManager.instance.GetString(482), data.TypeText ());
		runeInfoText.text = data.infoMinMaxValue;

		runeGradeInBtnText.text = data.GradeText ();
		runeGradeInBtnText.color = data.GradeColor ();

		iconGradeText.text = data.GradeText ();
		iconGradeText.color = data.GradeColor ();

		// "N0" prints the cost with group separators and no decimals, so 12000 shows as "12,000"
		// under an English culture.
		needDiaText.text = DataObtainRune.NeedDiaForMakingRuneByGrade (data.grade).ToString ("N0");
		needMaskTokenText.text = DataObtainRune.NeedMaskTokenForMakingRuneByGrade (data.grade).ToString ("N0");
		// Unlike the grade-based costs above, this count comes from one static value on
		// RuneManager.
		needRuneText.text = string.Format ("x {0}", RuneManager.needRuneForMakingRune);
	}
}
