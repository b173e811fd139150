/*
 * Shield-carrying enemy that moves at a constant horizontal speed and bobs its shield child up and
 * down in step with the walk animation. A bullet hit destroys it at once. In its place it spawns a
 * walker, paused for half a second, plus a separate shield object at the same spot.
 */
using UnityEngine;

public class EnemZakoShield : EnemBase
{
    public GameObject mWalker;
    public GameObject mShield;
    Animator mAnimator_;
    Transform mShieldTransform_;
    public float speed = -1.5f;

    protected override void startEnem_()
    {
        mAnimator_ = GetComponent<Animator>();
        mShieldTransform_ = transform.Find("EnemyShield_00");
    }

    protected override void updateEnem_()
    {
        mRigidbody2D_.velocity = new Vector2(speed, mRigidbody2D_.velocity.y);

        AnimatorStateInfo stateInfo = mAnimator_.GetCurrentAnimatorStateInfo(0);

        // Splits each animation loop into six steps, and odd steps lower the shield by 0.025. For
        // example, normalizedTime 0.2 gives step 1, so the shield is lowered.
        int animIdx = (int)(6.0f * stateInfo.normalizedTime);

        Vector2 shieldPos = mShieldTransform_.localPosition;

        shieldPos.y = (animIdx % 2 == 0) ? 0.0f : -0.025f;

        mShieldTransform_.localPosition = shieldPos;
    }

    protected override void onTriggerEnter2DEnem_(Collider2D col)
    {
        if (col.tag == "Bullet")
        {
            Destroy(gameObject);

            GameObject walkerObj = Instantiate(mWalker, transform.position, transform.rotation);
            EnemZakoWalker zakoWalker = walkerObj.GetComponent<EnemZakoWalker>();
            if(zakoWalker!=null)
            {
                zakoWalker.setWait(0.5f);
            }
            Instantiate(mShield, transform.position, transform.rotation);

            destroyEnem_();
        }
    }
}
