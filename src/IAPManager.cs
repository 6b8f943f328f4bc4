using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Buys a package through the store; only a paid purchase is recorded and granted.
/// </summary>
public class IAPManager : MonoBehaviour
{
    private static IAPManager instance;
    public static IAPManager Instance { get { return instance; } }

    public static string[] productIds = { "dia_1", "dia_2", "dia_3", "dia_4", "package_1", "package_2", "package_3", "package_4" };
    public int buyIndex = -1;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The loading panel holds until the purchase is answered; a package's box is opened into the
    /// owned gear before the purchase is recorded.
    /// </summary>
    public void Buy(int packageIndex)
    {
        buyIndex = packageIndex;
        GameManager.Instance.purchaseLoadingPanelObj.SetActive(true);
        Store.Purchase(productIds[packageIndex], paid =>
        {
            if (!paid)
            {
                GameManager.Instance.purchaseLoadingPanelObj.SetActive(false);
                return;
            }
            DataPackage package = DataPackage.GetAt(packageIndex);
            DataObtainBox box = null;
            if (package.boxId != -1)
            {
                box = DataObtainBox.AddByFree(package.boxId);
                ObtainMaskManager.Instance.Roll(box);
            }
            NetworkingManager.Instance.StartSaveBuyInApp(packageIndex, box);
        });
    }
}
