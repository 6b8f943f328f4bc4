/*
 * Drives one entry of the stage swiper: it eases its scale toward full size when selected and
 * toward a third when not, greys out stages beyond the current map's unlocked frontier, and hands
 * a chosen stage to StageManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageList : SwiperListBase
{
    private static readonly Color gray = new Color(0, 0, 0, 0.15f);

    RectTransform rect;
    Text text;
    private void Awake()
    {
        rect = GetComponent<RectTransform>();
        text = GetComponent<Text>();
    }
    private void Update()
    {
        // Each frame closes 30% of the gap to the target scale.
        if (mIsSelect)
            transform.localScale = Vector3.one * Mathf.Lerp(transform.localScale.x, 1, 0.3f);
        else
            transform.localScale = Vector3.one * Mathf.Lerp(transform.localScale.x, 0.33f, 0.3f);
    }
    public override void Init(int index)
    {
        base.Init(index);

        // Stages up to and including the frontier are drawn black; later ones get 15% opaque
        // black.
        if (DataMap.CurrentMap.ChallengeableStage.index >= index)
        {
            text.color = Color.black;
        }
        else
        {
            text.color = gray;
        }
    }
    public override void Select()
    {
        text.raycastTarget = false;
        base.Select();
    }

    public override void Unselect()
    {
        text.raycastTarget = true;
        base.Unselect();
    }
    public override void Go()
    {
        StageManager.Instance.Go(index);
    }

}
