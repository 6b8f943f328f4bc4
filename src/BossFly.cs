using UnityEngine;

public class BossFly : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
		// The boss always starts at x 0, y 2.5, whatever its placed position.
		transform.position = new Vector3(0, 2.5f, 0);
    }
}
