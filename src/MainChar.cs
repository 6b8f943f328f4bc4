/*
 * Fills transform from its own object in the editor when left empty.
 */
using UnityEngine;

public class MainChar : MonoBehaviour {

    public Transform transform;

    private void OnValidate() {
        if (transform == null) {
            transform = GetComponent<Transform>();
        }
    }

}
