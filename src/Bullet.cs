/*
 * A thrown projectile. init gives its Rigidbody2D a velocity from a drag offset, and Update
 * deletes it once it falls below y = -10. OnTriggerEnter2D picks its fate by the other collider's
 * tag: it is removed at the right stage edge, sticks in ground or a barricade, or explodes on an
 * enemy. Once stuck, mIsGrounded_ stops any later enemy hit. Other code can read the grounded and
 * already-hit flags, and set the second one.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    /// <summary>
    /// Multiplier from drag offset to velocity.
    /// </summary>
    static float mSpeed_ = 1.6f;
    /// <summary>
    /// Lowest speed a shot may have.
    /// </summary>
    static float mSpeedMin_ = 3f;

    public GameObject mExplosion;
    /// <summary>
    /// Set once the bullet sticks; while it is true, enemy contacts are ignored.
    /// </summary>
    bool mIsGrounded_;
    /// <summary>
    /// Only setAlreadyHit sets this, and only isAlreadyHit reads it.
    /// </summary>
    bool mIsAlreadyHit_;

    void Update()
    {
        // 範囲外に落ちたら削除
        if (transform.position.y < -10f)
        {
            Destroy(gameObject);
        }
    }

    /*
     * Init
     */
    public void init(Vector3 deltaPos)
    {
        Rigidbody2D rigidbody = this.GetComponent<Rigidbody2D>();
        // Needs a Rigidbody2D on the same object, and must be called after the bullet is spawned.
        rigidbody.velocity = GetVelocity(deltaPos);
    }

    /*
     * 速度ベクトルを取得
     */
    public static Vector2 GetVelocity(Vector3 deltaPos)
    {
        Vector2 diff;
        diff.x = deltaPos.x * mSpeed_;
        diff.y = deltaPos.y * mSpeed_;
        // Example: deltaPos (1, 0) becomes (1.6, 0) with length 1.6; that is under 3, so it is
        // scaled by 3 / 1.6 to give (3, 0).
        float length = diff.magnitude;
        if (length < mSpeedMin_)
        {
            diff *= mSpeedMin_ / length;
        }

        return diff;
    }

    // 当たった相手に応じて自分を削除.
    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "StageOutR") { /// 範囲外に出たら削除
            Destroy(this.gameObject);
        }
        else if (col.tag == "Ground" || col.tag == "Barricade")
        {
            Rigidbody2D rigidbody = this.GetComponent<Rigidbody2D>();
            // Zeroing velocity and making the body kinematic leaves the bullet stuck where it hit,
            // and disabling the Animator freezes its pose.
            rigidbody.velocity = Vector2.zero;
            rigidbody.isKinematic = true;
            GetComponent<Animator>().enabled = false;

            // 地面 or バリケード に触ったら
            SoundMgr.Instance.playSE(col.tag == "Ground" ? Common.Const.SE.PlayerBulletGround : Common.Const.SE.PlayerBulletBarricade);

            mIsGrounded_ = true;
            // A stuck bullet lingers for 5 seconds before removal.
            Destroy(this.gameObject, 5f);
        }
        else if (col.tag == "Enemy" && !mIsGrounded_) // 敵に当たって削除 地面に触れたあとは当たらない
        {
            Destroy(this.gameObject);
            // Destroy takes effect at the end of the frame, so transform still gives the hit point
            // for the explosion.
            Instantiate(mExplosion, transform.position, transform.rotation);
        }
    }

    /*
     * 地面に触れたか？
     */
    public bool isGrounded()
    {
        return mIsGrounded_;
    }

    /*
     * 一度Enemy弾に当たったか？
     */
    public bool isAlreadyHit()
    {
        return mIsAlreadyHit_;
    }

    /*
     * 敵に当たったと設定する
     */
    public void setAlreadyHit()
    {
        mIsAlreadyHit_ = true;
    }
}
