/*
 * Publishes the last awakened field as instance and, when no InputField is assigned, takes the one
 * on its own GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The coupon code field.
/// </summary>
public class CouponInputField : MonoBehaviour
{
    public static CouponInputField instance;
    public InputField inputField;

    void Awake()
    {
        instance = this;
        if (inputField == null)
            inputField = GetComponent<InputField>();
    }
}
