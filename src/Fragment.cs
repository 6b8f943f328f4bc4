/*
 * A pooled debris piece: every enable picks a random sprite, flings and spins the body, and
 * returns the piece to the pool after 2.5 seconds.
 */
using System.Collections;
using UnityEngine;

public class Fragment : PoolableObject {
	
	/// <summary>
	/// Shared by all fragments and filled once, by the first Awake.
	/// </summary>
	static Sprite[] sprites;
	
	SpriteRenderer spriteRender;
	Rigidbody2D rigid;

	private void Awake() {
        if (sprites == null) {
            sprites = ResourceManager.Instance.fragments;
        }
		spriteRender = GetComponent<SpriteRenderer>();
		rigid = GetComponent<Rigidbody2D>();
	}

    private void OnEnable() {
        spriteRender.sprite = sprites[UnityEngine.Random.Range(0, sprites.Length)];
        rigid.AddForce(new Vector2(UnityEngine.Random.Range(-500f, 500f), UnityEngine.Random.Range(-400f, 800f)));
        rigid.AddTorque(Random.Range(30, 360));
        StartCoroutine(waitPush());
    }

    IEnumerator waitPush() {
        yield return new WaitForSeconds(2.5f);
        Push();
    }

}
