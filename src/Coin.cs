/*
 * A coin effect that floats upward with a speed that decays every frame. setWait can hold the coin
 * still, with its animation stopped, for a given number of seconds. When that delay runs out, the
 * animation resumes and the add-coin sound plays. deleteCoin simply removes it.
 */
using UnityEngine;

public class Coin : MonoBehaviour
{
    private float mWait_;
    private float mVelY_;

    // Start is called before the first frame update
    void Start()
    {
        mVelY_ = 8f;
    }

    private void Update()
    {
        // While a delay is pending, Update returns early, so the coin neither moves nor slows.
        if (mWait_ > 0f)
        {
            mWait_ -= Time.deltaTime;
            if (mWait_ <= 0f)
            {
                this.GetComponent<Animator>().speed = 1f;

                SoundMgr.Instance.playSE(Common.Const.SE.GameAddCoin);
            }
            else
            {
                return;
            }
        }

        Vector2 pos = transform.position;
        pos.y += mVelY_ * Time.deltaTime;
        transform.position = pos;

        // 毎秒 [MoveSub] 減衰する
        float MoveSub = 0.06f;
        // The decay is scaled to a 16 ms frame; at 30 fps (deltaTime about 0.033) this gives 1 -
        // 0.06 × 2.08 ≈ 0.875 per frame.
        float decrease = 1f - MoveSub * Time.deltaTime / 0.016f;
        // A frame longer than about 0.27 s would make the factor negative; clamping to 0 stops the
        // coin instead.
        if (decrease < 0f)
        {
            decrease = 0f;
        }

        mVelY_ *= decrease;
    }

    /*
     * スコアを付与したりするために使う
     */
    public void deleteCoin()
    {
        Destroy(this.gameObject);
    }

    public void setWait(float wait)
    {
        mWait_ = wait;

        // A zero or negative wait leaves the Animator speed as it is and plays the sound at once.
        if (wait > 0f)
        {
            this.GetComponent<Animator>().speed = 0f;
        }
        else
        {
            SoundMgr.Instance.playSE(Common.Const.SE.GameAddCoin);
        }
    }
}
