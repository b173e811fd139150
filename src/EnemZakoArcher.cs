/*
 * Archer enemy that counts down a random timer each update, fires the shot animation trigger when
 * it runs out and then restarts the timer. A bullet hit zeroes its velocity, plays the damage
 * trigger and schedules its removal.
 */
using UnityEngine;

public class EnemZakoArcher : EnemBase
{
    public GameObject mArrow;
    float mShotTimer_;

    protected override void startEnem_()
    {
        // The first shot comes 2 to 5 seconds after start, and later ones every 4 to 6 seconds.
        mShotTimer_ = Random.Range(2.0f, 5.0f);
    }
    protected override void updateEnem_()
    {
        mShotTimer_ -= Time.deltaTime;

        if (mShotTimer_ <= 0.0f)
        {
            GetComponent<Animator>().SetTrigger("TrgShot");
            mShotTimer_ = Random.Range(4.0f, 6.0f);
        }
    }
    protected override void onTriggerEnter2DEnem_(Collider2D col)
    {
        if (col.tag == "Bullet")
        {
            mRigidbody2D_.velocity = Vector2.zero;
            GetComponent<Animator>().SetTrigger("TrgDamage");
            Destroy(gameObject, 0.5f);

            destroyEnem_();
        }
    }

    public void createArrow()
    {
        SoundMgr.Instance.playSE(Common.Const.SE.EnemArcherArrow);
        Instantiate(mArrow, this.transform.Find("ArrowPos").position, Quaternion.identity);
    }
}
