/*
 * Toggle button that flips the damage number display on MainManager and reports the resulting on
 * or off value, read from IsDamageNumberOn, to the base class.
 */
using UnityEngine;

public class DamageEffectOnOffBtn : ImageChangeByCondition
{
    protected override bool OnClickFunctionAndGetResult()
    {
        MainManager.Instance.ChangeDamageNumEffectActive();
        return GetConditionFromConnectedComp();
    }

    protected override bool GetConditionFromConnectedComp()
    {
        return MainManager.Instance.IsDamageNumberOn;
    }
}
