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

    public void Buy(int packageIndex)
    {
        buyIndex = packageIndex;
        Store.Purchase(productIds[packageIndex], paid =>
        {
            if (!paid)
                return;
            DataPackage package = DataPackage.GetAt(packageIndex);
            DataObtainBox box = package.boxId == -1 ? null : DataObtainBox.AddByFree(package.boxId);
            NetworkingManager.Instance.StartSaveBuyInApp(packageIndex, box);
        });
    }
}
