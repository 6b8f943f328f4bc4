using ScottGarland;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the damage of the last hit while damage numbers are on.
/// </summary>
public class GenNumber : MonoBehaviour
{
    public Text numberText;
    public GenFragment genFragment;

    public void gen(BigInteger damage, bool isCri, bool delete)
    {
        if (MainManager.Instance != null && !MainManager.Instance.IsDamageNumberOn)
            return;
        numberText.text = LocalizeManager.GetNumText(damage);
        numberText.color = isCri ? Color.cyan : Color.white;
        if (delete && genFragment != null)
            genFragment.gen();
    }
}
