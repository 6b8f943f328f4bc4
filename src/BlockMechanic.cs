/*
 * Takes a block from the first pool and spawns it at the shoot point with boxMaxHp. It is launched
 * along the point's right axis at 6 to 14 units per second, times genPower.
 */
using ScottGarland;
using UnityEngine;
using UnityEngine.UI;

public class BlockMechanic : MonoBehaviour
{
    public Transform shootTf;

    public BigInteger boxMaxHp = new BigInteger(100000);
    public float genPower = 1;
    public void GenBox()
    {
        Block newBox = ObjectPoolManager.Instance.blockPoolList[0].PopObject() as Block;
        newBox.Gen(shootTf.position, boxMaxHp);
        newBox.GetComponent<Rigidbody2D>().velocity = shootTf.right * UnityEngine.Random.Range(6.0f, 14.0f) * genPower;
    }
}
