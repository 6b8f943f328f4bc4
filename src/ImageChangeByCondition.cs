/*
 * Shows one of two sprites on this object's Image according to a boolean condition. Start reads
 * the condition from MainManager's shake-camera flag and, if isOnClick is set, makes clicking
 * toggle that flag and refresh the sprite. Subclasses can override the two virtual hooks to follow
 * a different setting.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageChangeByCondition : MonoBehaviour {

    private Image targetImg;
    private Button targetButton;

    [SerializeField]
    private Sprite trueSprite;
    [SerializeField]
    private Sprite falseSprite;

    [SerializeField]
    private bool condition = true;

    [SerializeField]
    private bool isOnClick = true;

    public virtual bool Condition
    {
        get
        {
            return condition;
        }
        protected set
        {
            condition = value;
            // An exception while assigning the sprite, such as a missing Image, is ignored, and
            // the condition is still stored.
            try
            {
                if (value)
                {
                    targetImg.sprite = trueSprite;
                } else
                {
                    targetImg.sprite = falseSprite;
                }
            } catch (System.Exception)
            {
            }
        }
    }

    private void Awake()
    {
        targetImg = this.GetComponent<Image>();
        targetButton = this.GetComponent<Button>();
    }

    private void Start()
    {
        InitImage();
        if (isOnClick)
        {
            // This clears runtime listeners on onClick, leaving this handler as the only one added
            // in code.
            targetButton.onClick.RemoveAllListeners();
            targetButton.onClick.AddListener(() => {
                bool rs = OnClickFunctionAndGetResult();
                SetCondition(rs);
            });
        }
    }

    private void InitImage()
    {
        Condition = GetConditionFromConnectedComp();
    }

    protected virtual bool GetConditionFromConnectedComp()
    {
        bool rs = MainManager.Instance.IsShakeCamera();
        // The value just read is written back through the setter.
        MainManager.Instance.SetShakeCameraActive(rs);
        return rs;
    }

    protected virtual bool OnClickFunctionAndGetResult()
    {
        // The flag is toggled before it is read, so the icon shows the new state: on becomes off,
        // and falseSprite is shown.
        MainManager.Instance.ChangeShakeCameraActive();
        return MainManager.Instance.IsShakeCamera();
    }

    public virtual void SetCondition(bool IsTrue)
    {
        Condition = IsTrue;
    }
}
