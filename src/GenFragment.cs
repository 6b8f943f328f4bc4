/*
 * Pops four pooled fragments at this object's position, spaced by a tiny wait, but only when
 * MainManager has damage numbers turned on.
 */
using System.Collections;
using UnityEngine;

public class GenFragment : MonoBehaviour {

    public void gen() {
        if (!MainManager.Instance.IsDamageNumberOn) {
            return;
        }
        StartCoroutine(iGen());
    }

    IEnumerator iGen() {
        for (int i = 0; i < 4; i++) {
            Fragment fr = (Fragment)ObjectPoolManager.Instance.fragmentPool.PopObject();
            fr.transform.position = transform.position;
            yield return new WaitForSeconds(0.002f);
        }
    }
	
}
