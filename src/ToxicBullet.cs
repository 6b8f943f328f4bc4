/*
 * On a wall hit, this bullet starts a poison cloud using etcRate, then explodes smaller and lower.
 */
using UnityEngine;

public class ToxicBullet : IronBulletBase
{
    protected override void TriggerEffect()
    {
        MainManager.Instance.StartPosionCloudByBullet(etcRate);
        base.TriggerEffect();
        // Runs after the base effect, so this fixed 0.75 scale replaces the random horizontal
        // flip.
        transform.localScale = Vector2.one * 0.75f;
        transform.localPosition += Vector3.down * 0.35f;
    }
}
