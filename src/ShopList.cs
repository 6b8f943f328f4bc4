/*
 * Drives one icon in a swiper list: clicking it selects the icon and sends its index to the parent
 * SwiperManagerBase. A selected icon grows toward full size, disables its button and turns solid.
 * An unselected icon shrinks toward 0.6, fades to 20% alpha and stays clickable.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopList : SwiperListBase {
    
    private static readonly Color gray = new Color(1, 1, 1, 0.2f);
    protected SwiperManagerBase swiperManager;

    Button btn;
    Image icon;

    protected virtual void Awake()
    {
        btn = GetComponent<Button>();
        icon = GetComponentInChildren<Image>();
        ov = new Vector2(0.6f, 0.6f);
        tv = new Vector2(1, 1);

        swiperManager = GetComponentInParent<SwiperManagerBase>();

        btn.onClick.AddListener(Go);
    }
    
    Vector2 ov, tv;
    void Update()
    {
        if (mIsSelect == true)
        {
            // Closes 20% of the remaining gap each frame, so the easing speed depends on frame
            // rate.
            transform.localScale = Vector2.Lerp(transform.localScale, tv, 0.2f);
        }
        else
        {
            transform.localScale = Vector2.Lerp(transform.localScale, ov, 0.2f);
        }
    }

    public override void Select()
    {
        btn.interactable = false;
        icon.color = Color.white;
        base.Select();
    }

    public override void Unselect()
    {
        icon.color = gray;
        btn.interactable = true;
        base.Unselect();
    }

    public override void Go()
    {
        Select();
        swiperManager.Go(index);
    }

}
