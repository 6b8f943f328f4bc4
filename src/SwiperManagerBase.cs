using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list that slides sideways to the chosen entry. Entries sit space apart from paddingLeft; Go
/// moves the content until the entry is centred, IsMove holds while it moves, and the entry is
/// selected when it arrives.
/// </summary>
public class SwiperManagerBase : MonoBehaviour
{
    public Canvas rootCanvas;
    public List<SwiperListBase> swiperList = new List<SwiperListBase>();
    public SwiperListBase listPrefab;
    public Transform content;
    public float space = 200f;
    public int paddingLeft;
    public int paddingRight;
    public int currentIndex;

    private float targetX;
    private bool selectOnArrival;

    public bool IsMove
    {
        get { return Mathf.Abs(content.localPosition.x - targetX) > 1f; }
    }

    /// <summary>
    /// Makes count entries from the prefab, or with -1 takes the entries already in the list.
    /// </summary>
    public void Init(int count)
    {
        if (count != -1)
        {
            for (int i = 0; i < count; i++)
                swiperList.Add(Instantiate(listPrefab, content));
        }
        for (int i = 0; i < swiperList.Count; i++)
        {
            swiperList[i].transform.localPosition = new Vector3(paddingLeft + space * i, 0, 0);
            SwiperListInit(swiperList[i], i);
        }
    }

    protected virtual void SwiperListInit(SwiperListBase one, int index)
    {
        one.Init(index);
    }

    public void Go(int index)
    {
        if (swiperList.Count == 0)
            return;
        currentIndex = Mathf.Clamp(index, 0, swiperList.Count - 1);
        for (int i = 0; i < swiperList.Count; i++)
        {
            if (i != currentIndex)
                swiperList[i].Unselect();
        }
        targetX = -(paddingLeft + space * currentIndex);
        selectOnArrival = IsMove;
    }

    protected virtual void Select(SwiperListBase one)
    {
    }

    protected virtual void Update()
    {
        Vector3 position = content.localPosition;
        position.x = Mathf.Lerp(position.x, targetX, 0.3f);
        if (Mathf.Abs(position.x - targetX) <= 1f)
            position.x = targetX;
        content.localPosition = position;

        if (selectOnArrival && !IsMove)
        {
            selectOnArrival = false;
            swiperList[currentIndex].Select();
            Select(swiperList[currentIndex]);
        }
    }
}
