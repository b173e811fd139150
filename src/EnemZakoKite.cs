/*
 * Flying enemy that drifts along x at mSpeed while its vertical velocity follows a sine wave.
 * While in the Fly animation state it drops a dagger once it passes a random x position. When hit,
 * it falls under gravity with its collider disabled, tilting with its vertical speed, and is
 * removed after two seconds.
 */
using UnityEngine;

public class EnemZakoKite : EnemBase
{
    static readonly int cStateHashFly = Animator.StringToHash("Base Layer.Fly");
    static readonly int cStateHashDamage = Animator.StringToHash("Base Layer.Damage");

    public GameObject mDagger;
    public float mSpeed = -3.0f;
    public float mAmpVelY = 4.0f;
    public float mCycleY = 2.0f;

    Animator mAnimator_;
    float mAttackX_;
    float mTime_;

    protected override void startEnem_()
    {
        transform.Rotate(0.0f, 0.0f, 20.0f);
        mAnimator_ = GetComponent<Animator>();
        // The attack line is anywhere from x = -2.5 to 5, and the attack fires once the kite's x
        // drops below it.
        mAttackX_ = Random.Range(-2.5f, 5.0f);
    }

    protected override void updateEnem_()
    {
        int currentStateHash = mAnimator_.GetCurrentAnimatorStateInfo(0).fullPathHash;

        if (currentStateHash == cStateHashDamage)
        {
            // While falling, the tilt follows vertical speed, so vy = -2 gives 30 degrees per
            // second. Returning early leaves the velocity to gravity instead of the sine motion.
            float rotateVal = mRigidbody2D_.velocity.y * -15.0f * Time.deltaTime;
            transform.Rotate(0.0f, 0.0f, rotateVal);
            return;
        }

        if (currentStateHash == cStateHashFly)
        {
            if (transform.position.x < mAttackX_)
            {
                mAnimator_.SetTrigger("TrgAttack");
                SoundMgr.Instance.playSE(Common.Const.SE.EnemKiteDagger);
                Instantiate(mDagger, transform.Find("DaggerPos").position, Quaternion.identity);
            }
        }

        mTime_ += Time.deltaTime;
        // The period is mCycleY seconds. With the defaults, vy peaks at 4 after 0.5 s and is back
        // to 0 at 1 s.
        float vy = (Mathf.Sin(2.0f * Mathf.PI * mTime_ / mCycleY) * mAmpVelY);
        mRigidbody2D_.velocity = new Vector2(mSpeed, vy);
    }
    protected override void onTriggerEnter2DEnem_(Collider2D col)
    {
        if (col.tag == "Bullet")
        {
            mSpeed = 0.0f;
            mRigidbody2D_.velocity = Vector2.zero;
            mRigidbody2D_.gravityScale = 1.0f;
            GetComponent<BoxCollider2D>().enabled = false;
            GetComponent<Animator>().SetTrigger("TrgDamage");
            Destroy(gameObject, 2.0f);

            destroyEnem_();
        }
    }
}
