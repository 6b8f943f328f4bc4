using ScottGarland;
using UnityEngine;

/// <summary>
/// A hit from a skill. Its damage is the power times the skill's damage at its level and the
/// equipped glove's damage.
/// </summary>
public class Attack : MonoBehaviour
{
    public string skillname = string.Empty;
    public long power = 100;
    public bool isCri;
    public Vector2 vel;
    public bool isForce;

    public virtual BigInteger damage
    {
        get
        {
            float rate = 1f;
            if (DataSkill.CheckById(skillname) && DataSkill.GetById(skillname).CurrentLevel >= 0)
                rate *= DataSkill.GetById(skillname).CurrentDamage;
            DataObtainGlove glove = DataObtainGlove.UsedGlove();
            if (glove != null)
                rate *= glove.Damage;
            return BigInteger.MultiplyByFloat(new BigInteger(power), rate);
        }
    }
}
