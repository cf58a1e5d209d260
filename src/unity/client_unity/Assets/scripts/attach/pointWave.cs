/*
 * Grows and fades the object after SM_setColor. Each Update scales it by 1+1.5*deltaTime and
 * lowers alpha linearly, destroying it after 1.5 seconds, about 45 frames at 1/30 s.
 */
using UnityEngine;

public class pointWave : MonoBehaviour {
	private const float LIFE_TIME = 1.5f;
	private const float GROW_RATE = 1.5f;
	private Color mColor;
	private float mTimer;

	private void Update() {
		mTimer += Time.deltaTime;
		transform.localScale = transform.localScale*( 1f+GROW_RATE*Time.deltaTime );
		Color col = mColor;
		col.a *= 1f-mTimer/LIFE_TIME;
		renderer.material.color = col;
		if( mTimer >= LIFE_TIME ) {
			Destroy( gameObject );
		}
	}

	private void SM_setColor( Color _col ) {
		mColor = _col;
		renderer.material.color = _col;
	}
}
