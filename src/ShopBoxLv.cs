/*
 * Sets this Text to "Lv." plus DataChallenge.BuyBoxLevel once, at start.
 */
using UnityEngine;

public class ShopBoxLv : MonoBehaviour
{
    void Start()
    {

        GetComponent<UnityEngine.UI.Text>().text = "Lv." + DataChallenge.BuyBoxLevel;
    }
}
