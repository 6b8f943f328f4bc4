/*
 * An attack that adds up every damage value it hands out. With the matching skill rune, it spawns
 * a follow-up attack carrying a share of that sum.
 */
using UnityEngine;

public class RiftAttack : Attack
{
    public ScottGarland.BigInteger totalD = ScottGarland.BigInteger.zero;

    public GameObject skillRiftRune;

    const string RuneNameBigSkillBye = "균열해체";

    override public ScottGarland.BigInteger damage
    {
        get
        {
            ScottGarland.BigInteger d = base.damage;
            // Each read of damage adds to the total, so reading it twice counts it twice.
            totalD = ScottGarland.BigInteger.Add(totalD, d);
            return d;
        }
    }

    public void MakeRuneEffect()
    {
        if (RuneEffectManager.Instance.GetRuneName(
            (int)RuneType.Skill).Equals(RuneNameBigSkillBye))
        {
            GameObject newOne = Instantiate(skillRiftRune);
            newOne.transform.position = transform.position;

           // The follow-up gets totalD × (effect − 1): an effect of 1.5 passes on half the total.
           newOne.GetComponent<RiftRuneAttack>().
                totalD = ScottGarland.BigInteger.MultiplyByFloat (totalD,
                RuneEffectManager.Instance.GetRuneEff(
                    (int)RuneType.Skill, RuneNameBigSkillBye.GetHashCode())-1f);
        }
    }
}
