/*
 * Runner enemy that sets its horizontal velocity to mSpeed each update while keeping the vertical
 * velocity from physics. A bullet hit stops it, plays the damage trigger and removes it after half
 * a second.
 */
using UnityEngine;

public class EnemZakoRunner : EnemBase
{
    public float mSpeed = -4.0f;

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
