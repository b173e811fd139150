/*
 * Gunner enemy that fires its shot animation on a random countdown and plays a ready sound. It
 * keeps that sound's AudioSource handle so the sound can be stopped when the bullet is fired, when
 * the gunner is hit, or when the object is destroyed. createBullet spawns a projectile that moves
 * along x at mBulletSpeed.
 */
using UnityEngine;

public class EnemZakoGun : EnemBase
{
    public GameObject mBullet;
    /// <summary>
    /// This is negative by default, so bullets travel toward -x.
    /// </summary>
    public float mBulletSpeed = -50.0f;
    AudioSource mReadySeHandle_;
    float mShotTimer_;

    protected override void startEnem_()
    {
        mShotTimer_ = Random.Range(2.0f, 5.0f);
    }
    protected override void updateEnem_()
    {
        mShotTimer_ -= Time.deltaTime;

        if (mShotTimer_ <= 0.0f)
        {
            GetComponent<Animator>().SetTrigger("TrgShot");
            mShotTimer_ = Random.Range(4.0f, 6.0f);
            mReadySeHandle_ = SoundMgr.Instance.playSE(Common.Const.SE.EnemGunReady);
        }
    }
    protected override void onTriggerEnter2DEnem_(Collider2D col)
    {
        if (col.tag == "Bullet")
        {
            if (mReadySeHandle_ != null && mReadySeHandle_.isPlaying)
            {
                mReadySeHandle_.Stop();
            }

            mRigidbody2D_.velocity = Vector2.zero;
            GetComponent<Animator>().SetTrigger("TrgDamage");
            Destroy(gameObject, 0.5f);

            destroyEnem_();
        }
    }

    public void createBullet()
    {
        // The bullet spawns half a unit to the left of the gunner, matching the default leftward
        // speed.
        GameObject bulletObj = Instantiate(mBullet,
                                            transform.position + new Vector3(-0.5f, 0, 0), Quaternion.identity);
        Rigidbody2D bullRigidbody2D = bulletObj.GetComponent<Rigidbody2D>();
        bullRigidbody2D.velocity = new Vector2(mBulletSpeed, 0);

        if (mReadySeHandle_ != null && mReadySeHandle_.isPlaying)
        {
            mReadySeHandle_.Stop();
        }

        SoundMgr.Instance.playSE(Common.Const.SE.EnemGunShot);
    }

    /// <summary>
    /// Stops the ready sound so it doesn't keep playing after the gunner is gone.
    /// </summary>
    private void OnDestroy()
    {
        if (mReadySeHandle_ != null && mReadySeHandle_.isPlaying)
        {
            mReadySeHandle_.Stop();
        }
    }
}
