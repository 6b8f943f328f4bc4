/*
 * When a collider tagged "box" enters this trigger, its velocity is replaced with a push of 10
 * units per second straight toward this object's centre.
 */
using UnityEngine;

public class Blackhole : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag.Equals("box"))
        {
            Vector2 dir = transform.position - col.transform.position;
            dir.Normalize();
            col.GetComponent<Rigidbody2D>().velocity = dir * 10.0f;
        }
    }
}
