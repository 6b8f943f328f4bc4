using ScottGarland;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the damage of the last hit while damage numbers are on; a finishing hit also throws the
/// play scene's fragments from here.
/// </summary>
public class GenNumber : MonoBehaviour
{
    public Text numberText;

    public void gen(BigInteger damage, bool isCri, bool delete)
    {
        if (MainManager.Instance != null && !MainManager.Instance.IsDamageNumberOn)
            return;
        numberText.text = LocalizeManager.GetNumText(damage);
        numberText.color = isCri ? Color.cyan : Color.white;
        if (!delete)
            return;
        GenFragment[] fragments = FindObjectsOfType<GenFragment>();
        if (fragments.Length > 0)
        {
            fragments[0].transform.position = transform.position;
            fragments[0].gen();
        }
    }
}
