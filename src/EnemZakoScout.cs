/*
 * Scout enemy that switches to running right at speed 10 with a run sound on its first update. If
 * it gets past local x of 10, it tells GameMgr the kill-all goal failed and removes itself.
 * Shooting it first stops the sound and kills it through the normal damage path.
 */
using UnityEngine;

public class EnemZakoScout : EnemBase
{
    public float mSpeed = 0;
    bool mIsTrgRunaway_ = false;
    AudioSource mRunSeHandle_;

    protected override void startEnem_()
    {
    }

    protected override void updateEnem_()
    {
        if (!mIsTrgRunaway_)
        {
            mIsTrgRunaway_ = true;
            mSpeed = 10;
            GetComponent<Animator>().SetTrigger("TrgRunaway");
            mRunSeHandle_ = SoundMgr.Instance.playSE(Common.Const.SE.PlayerRun);
        }
        else if (transform.localPosition.x > 10.0f)//画面外へ
        {
            GameObject.Find("GameMgr").GetComponent<GameMgr>().setKillAllFailed();

            Destroy(gameObject, 0.5f);

            // Passes true to destroyEnem_, unlike the bullet-kill path, which calls it without an
            // argument.
            destroyEnem_(true);
        }

        mRigidbody2D_.velocity = new Vector2(mSpeed, mRigidbody2D_.velocity.y);
    }
    protected override void onTriggerEnter2DEnem_(Collider2D col)
    {
        if (col.tag == "Bullet")
        {
            if(mRunSeHandle_!=null && mRunSeHandle_.isPlaying)
            {
                mRunSeHandle_.Stop();
            }

            mSpeed = 0;
            mRigidbody2D_.velocity = Vector2.zero;
            GetComponent<Animator>().SetTrigger("TrgDamage");
            Destroy(gameObject, 0.5f);

            destroyEnem_();
        }
    }

    /// <summary>
    /// Stops the run sound if the object goes away while the sound is still playing.
    /// </summary>
    private void OnDestroy()
    {
        if (mRunSeHandle_ != null && mRunSeHandle_.isPlaying)
        {
            mRunSeHandle_.Stop();
        }
    }
}
