/*
 * Sends the coupon input field's text to GameManager when the attached button is clicked, beeping
 * first and clearing the field after, and each frame enables the button only while that text has
 * 10 or more characters.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtnCouponReset : MonoBehaviour
{
    Button btn;

    private void Awake()
    {
        btn = GetComponent<Button>();
    }
    void Start()
    {
        btn.onClick.AddListener(PushCouponCode);
    }

    void PushCouponCode()
    {
        GameManager.Instance.audioBeep.Play();
        GameManager.Instance.CouponSubmit(CouponInputField.instance.inputField.text);
        CouponInputField.instance.inputField.text = string.Empty;
    }


    // Update is called once per frame
    void Update()
    {
        if (CouponInputField.instance.inputField.text.Length >= 10)
        {
            btn.interactable = true;
        }
        else
        {
            btn.interactable = false;
        }
    }
}
