/*
 * Sword enemy that walks at mSpeed and answers its first bullet with a guard instead of dying. On
 * that hit it saves its speed, stops, and plays the guard trigger and a reflect sound. A bullet
 * that lands while the animator is in the Guard state kills it, and restoreSpeed puts the saved
 * speed back.
 */
using UnityEngine;

public class EnemZakoSword : EnemBase
{
	static readonly int cStateHashGuard = Animator.StringToHash("Base Layer.Guard");

    public float mSpeed = -2.0f;
    float mSpeedBAK_;
    Animator mAnimator_;

    protected override void startEnem_()
    {
        mAnimator_ = GetComponent<Animator>();
    }

    protected override void updateEnem_()
    {
        mRigidbody2D_.velocity = new Vector2(mSpeed, mRigidbody2D_.velocity.y);
    }
    protected override void onTriggerEnter2DEnem_(Collider2D col)
    {
        if (col.tag == "Bullet")
        {
            int currentStateHash = mAnimator_.GetCurrentAnimatorStateInfo(0).fullPathHash;
            if (currentStateHash != cStateHashGuard)
            {
                // Skips saving a zero speed, so a second hit before restoreSpeed doesn't overwrite
                // the real value.
                if (mSpeed != 0)
                {
                    mSpeedBAK_ = mSpeed;
                }
                mSpeed = 0.0f;
                mRigidbody2D_.velocity = Vector2.zero;
                GetComponent<Animator>().SetTrigger("TrgGuard");
                SoundMgr.Instance.playSE(Common.Const.SE.EnemSwordReflect);
            }
            else
            {
                mSpeed = 0.0f;
                mRigidbody2D_.velocity = Vector2.zero;
                GetComponent<Animator>().SetTrigger("TrgDamage");
                Destroy(gameObject, 0.5f);

                destroyEnem_();
                SoundMgr.Instance.playSE(Common.Const.SE.EnemDefaultHit);
            }
        }
    }

    public void restoreSpeed()
    {
        // Resumes only if the enemy is currently stopped and a nonzero speed was saved.
        if (mSpeed == 0 && mSpeedBAK_ != 0)
        {
            mSpeed = mSpeedBAK_;
        }
    }
}
