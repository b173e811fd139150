/*
 * Arrow enemy launched diagonally, moving horizontally toward the player, and turned each frame to
 * face its flight path. It is removed when it hits the player, the ground or a bullet.
 */
using UnityEngine;

public class EnemArrow : EnemBase {
	public GameObject mExplosion;

	// Use this for initialization
	protected override void startEnem_() {
		GameObject player = GameObject.Find ("Player");
		Vector2 vec = player.transform.position - this.transform.position;
		// The x and y speeds are equal in size and opposite in sign. With gravity -9.81 and offset
		// (-4, -1): sqrt(-9.81 / -5 / 2) * -4 ≈ -3.96, giving a velocity of (-3.96, 3.96).
		float speed = Mathf.Sqrt (Physics2D.gravity.y / ( vec.x + vec.y ) / 2) * vec.x;
		Rigidbody2D rb = GetComponent <Rigidbody2D> ();
		rb.velocity = new Vector2 (speed, -speed);
	}
	
	// Update is called once per frame
	protected override void updateEnem_() {
		Rigidbody2D rb = GetComponent <Rigidbody2D>();
		// Subtracting 90 degrees turns the sprite's local up axis along the velocity.
		float ang = Mathf.Atan2 (rb.velocity.y,rb.velocity.x) * Mathf.Rad2Deg - 90.0f;
		transform.eulerAngles = new Vector3 (0,0,ang);
	}
	
	protected override void onTriggerEnter2DEnem_(Collider2D col) {
		if (col.tag == "Bullet") {
			destroyEnem_ (false);
			Destroy (gameObject,0.5f);
			GetComponent<SpriteRenderer>().enabled = false;
			SoundMgr.Instance.playSE (Common.Const.SE.EnemSwordReflect);
		}
	}

	void OnCollisionEnter2D( Collision2D col ) {
		//PlayerとCollision発生
		if( col.gameObject.tag == "Player" ) {
			Destroy (gameObject);
			destroyEnem_ (false);
			Instantiate (mExplosion, transform.position, transform.rotation);
		}
		//GroundとCollision発生
		if( col.gameObject.tag == "Ground" ) {
			//キネマティック設定
			Rigidbody2D rb = GetComponent <Rigidbody2D>();
			rb.velocity = Vector2.zero;
			rb.isKinematic = true;
			Destroy (gameObject,3.0f);
			destroyEnem_ (true);
		}
	}
}
