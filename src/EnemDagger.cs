/*
 * Dagger enemy fired in a straight line toward the player at mSpeed, and destroyed by bullets or
 * on touching the player.
 */
using UnityEngine;

public class EnemDagger : EnemBase {
	public GameObject mExplosion;
	//初速度の値を格納する箱
	public float mSpeed = 6.0f;

	// Use this for initialization
	protected override void startEnem_() {
		//引数で指定したゲームオブジェクトにアクセスして
		GameObject player = GameObject.Find ("Player");
		//プレイヤーへの方向
		Vector2 vec = player.transform.position - this.transform.position;
		//正規化
		vec.Normalize();
		//アークタンジェント(Atan2)に引数2つ。戻り値はラジアン
		float ang = Mathf.Atan2 (vec.y,vec.x) * Mathf.Rad2Deg - 90.0f;
		//プレイヤーの方向へ向ける
		transform.Rotate (0,0,ang);
		//プレイヤーの方向へ初速を与える
		Rigidbody2D rb = GetComponent <Rigidbody2D> ();
		// A player offset of (3, 4) normalizes to (0.6, 0.8); at speed 6 this gives a velocity of
		// (3.6, 4.8), and the sprite is rotated by 53.13 - 90 = -36.87 degrees.
		rb.velocity = vec * mSpeed;
	}
	
	// Update is called once per frame
	protected override void updateEnem_() {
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
			// Destroy takes effect at the end of the frame, so destroyEnem_ and the explosion
			// spawn below still run.
			Destroy (gameObject);
			destroyEnem_ (false);
			Instantiate (mExplosion, transform.position, transform.rotation);
		}
	}
}
