using UnityEngine;

/// <summary>
/// One entry of a swiper list: its position in the list and whether it is selected.
/// </summary>
public abstract class SwiperListBase : MonoBehaviour
{
    public int index;
    protected bool mIsSelect;

    public virtual void Init(int index)
    {
        this.index = index;
    }

    public virtual void Select()
    {
        mIsSelect = true;
    }

    public virtual void Unselect()
    {
        mIsSelect = false;
    }

    public abstract void Go();
}
