using UnityEngine;

/// <summary>
/// Has no behaviour of its own beyond exploding on contact with the player.
/// </summary>
public class EnemBullet : EnemBase {
	public GameObject mExplosion;

	// Use this for initialization
	protected override void startEnem_() {
	}
	
	// Update is called once per frame
	protected override void updateEnem_() {
	}

	protected override void onTriggerEnter2DEnem_(Collider2D col) {
	}
	void OnCollisionEnter2D( Collision2D col ) {
		//PlayerとCollision発生
		if( col.gameObject.tag == "Player" ) {
			Destroy (gameObject);
			destroyEnem_ (false);
			Instantiate (mExplosion, transform.position, transform.rotation);
		}
	}
}
