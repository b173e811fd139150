/*
 * Basic walker that keeps its horizontal velocity at mSpeed, leftward by default, while physics
 * drives the vertical. On a bullet hit it halts, plays the damage trigger and is removed after 0.5
 * s.
 */
using UnityEngine;

public class EnemZakoWalker : EnemBase
{
    public float mSpeed = -2.0f;

    protected override void startEnem_()
    {
    }

    protected override void updateEnem_()
    {
        mRigidbody2D_.velocity = new Vector2(mSpeed, mRigidbody2D_.velocity.y);
    }
    protected override void onTriggerEnter2DEnem_(Collider2D col)
    {
        if (col.tag == "Bullet")
        {
            mSpeed = 0.0f;
            mRigidbody2D_.velocity = Vector2.zero;
            GetComponent<Animator>().SetTrigger("TrgDamage");
            Destroy(gameObject, 0.5f);

            destroyEnem_();
        }
    }
}
