/*
 * Spins the object with random torque unless the skill at list position 12 has a reinforce level
 * above zero. When it touches a "wall", the object is set upright, its "boom" animation plays and
 * it is held in place.
 */
using UnityEngine;

public class Boom : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
        if (DataSkill.GetAt(12).ReinforceLevel <= 0)
            GetComponent<Rigidbody2D>().AddTorque(Random.Range(2400f, 360f));
    }


    void OnTriggerEnter2D(Collider2D col)
	{
		if (col.tag == "wall")
		{
			transform.rotation = Quaternion.identity;
			GetComponent<Animator>().Play("boom");
			GetComponent<Rigidbody2D>().freezeRotation = true;
			// Zero gravity and zero velocity keep the object hovering where it struck the wall
			// while the animation plays.
			GetComponent<Rigidbody2D>().gravityScale = 0f;
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		}
	}
	
	private void Die()
	{
		Destroy(gameObject);
	}

	private void BoomStart()
	{
	}
}
