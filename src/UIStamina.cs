/*
 * Mirrors the stamina in save data on screen each frame and animates a cat image whenever the
 * count changes. Update rewrites the count text, or a translated label for the infinite value, and
 * shows the time until the next recovery as minutes and seconds unless stamina is full.
 * mStaminaNum_ holds the last count seen and mPrevSecondsForNextRecovery_ holds the previous
 * frame's countdown. Comparing the new count with the last one starts a recovery or a consumption
 * effect, and the countdown decides whether the recovery sound plays. Start must find the child
 * objects and set the baseline before Update reads them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using ELDETEC;
using Common;

/// <summary>
/// UI>スタミナ
/// </summary>
public class UIStamina : MonoBehaviour
{
    /// <summary>
    /// スタミナ数表示用テキスト
    /// </summary>
    Text mTextStaminaNum_ = null;

    /// <summary>
    /// スタミナ数表示用テキスト影
    /// </summary>
    Text mTextStaminaNumS_ = null;

    /// <summary>
    /// スタミナ回復時間表示用テキスト
    /// </summary>
    Text mTextStaminaRecoveryTime_ = null;

    /// <summary>
    /// スタミナ回復時間表示用テキスト影
    /// </summary>
    Text mTextStaminaRecoveryTimeS_ = null;

    /// <summary>
    /// スタミナ猫イメージトランスフォーム
    /// </summary>
    Transform mImageTransform_ = null;

    /// <summary>
    /// スタミナ猫イメージの状態
    /// </summary>
    ImageState mImageState_;
    /// <summary>
    /// The animation runs Wait, then ScaleUpH, ScaleUpV and ToWait, then returns to Wait;
    /// incStamina and decStamina start it at ScaleUpH.
    /// </summary>
    enum ImageState
    {
        Wait,
        ScaleUpH,
        ScaleUpV,
        ToWait,
    }

    /// <summary>
    /// スタミナ数
    /// </summary>
    int mStaminaNum_;

    /// <summary>
    /// 前回フレームの回復までにかかる時間
    /// </summary>
    int mPrevSecondsForNextRecovery_ = -1;

    /// <summary>
    /// Start is called before the first frame update
    /// </summary>
    void Start()
    {
        //テキスト取得
        mTextStaminaNum_ = gameObject.transform.Find("StaminaNum").GetComponent<Text>();
        // Each Text and the Image are found by child name, so those children must exist under this
        // object.
        mTextStaminaNumS_ = gameObject.transform.Find("StaminaNumS").GetComponent<Text>();
        mTextStaminaRecoveryTime_ = gameObject.transform.Find("StaminaRecoveryTime").GetComponent<Text>();
        mTextStaminaRecoveryTimeS_ = gameObject.transform.Find("StaminaRecoveryTimeS").GetComponent<Text>();
        //その他コンポーネント取得
        mImageTransform_ = gameObject.transform.Find("Image");
        mImageState_ = ImageState.Wait;

        // Taking the current count as the baseline means the first Update sees no change and plays
        // no effect.
        mStaminaNum_ = SaveDataMgr.Instance.getStaminaNum();
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update()
    {
        //スタミナ残量更新
        int nowStaminaNum = SaveDataMgr.Instance.getStaminaNum();
        // The infinite-stamina value shows a translated label instead of the number.
        if (nowStaminaNum == Const.cStaminaInfNum)
        {
            mTextStaminaNumS_.text = mTextStaminaNum_.text= TranslateManager.Instance.GetText("cmn_stamina_inf");
        }
        else
        {
            mTextStaminaNumS_.text = mTextStaminaNum_.text = nowStaminaNum.ToString();
        }

        //スタミナ回復残り時間
        if (SaveDataMgr.Instance.isStaminaFull())
        {
            mTextStaminaRecoveryTimeS_.text = mTextStaminaRecoveryTime_.text = string.Empty;
        }
        else
        {
            int time = SaveDataMgr.Instance.getSecondsForNextRecovery();
            // For example, 125 seconds splits into 2 and 5 and is shown as "[2:05]".
            int min = time / 60;
            int sec = time % 60;
            mTextStaminaRecoveryTimeS_.text = mTextStaminaRecoveryTime_.text = string.Format("[{0}:{1}]", min, sec.ToString("00"));
        }

        //スタミナ回復
        if (nowStaminaNum > mStaminaNum_)
        {
            //回復直前であれば回復エフェクト音を鳴らす
            bool isPlayRecoverySE = (mPrevSecondsForNextRecovery_ == 1 && SaveDataMgr.Instance.getSecondsForNextRecovery() != 1) ? true : false;

            //ゲーム画面中はなるのをやめる
            if (SceneManager.GetActiveScene().name == "Game")
            {
                // Inside the Game scene the recovery effect still plays, but without sound.
                isPlayRecoverySE = false;
            }

            // The sound plays only when the previous frame's countdown was 1 and the current one
            // is not, so a rise that does not follow a countdown at 1 plays silently.
            incStamina(isPlayRecoverySE);
            // Updating the baseline makes each change trigger one effect rather than one per
            // frame.
            mStaminaNum_ = nowStaminaNum;
        }
        //スタミナ消費
        else if (nowStaminaNum < mStaminaNum_)
        {
            // Consumption reuses the same squash animation and tint, without sound.
            decStamina();
            mStaminaNum_ = nowStaminaNum;
        }

        //猫のスケール調整
        if (mImageState_ != ImageState.Wait)
        {
            // The scale changes by a fixed factor per frame, so the animation's length depends on
            // the frame rate rather than on elapsed time.
            Vector2 scale = mImageTransform_.localScale;

            //横を大きく
            if (mImageState_ == ImageState.ScaleUpH)
            {
                scale.x *= 1.2f;
                // y is kept at 1/x so the area stays constant; from 1, x goes 1.2 and then 1.44,
                // which ends this phase after two frames.
                scale.y = 1.0f / scale.x;

                if (scale.x >= 1.4f)
                {
                    mImageState_ = ImageState.ScaleUpV;
                }
            }
            //縦を大きく
            else if (mImageState_ == ImageState.ScaleUpV)
            {
                scale.y *= 1.2f;
                // y starts near 1/1.44 (about 0.69) and grows through 0.83, 1.0 and 1.2 to 1.44 in
                // four frames while x shrinks to about 0.69.
                scale.x = 1.0f / scale.y;

                if (scale.y >= 1.4f)
                {
                    mImageState_ = ImageState.ToWait;
                }
            }
            //もとに戻る
            else if (mImageState_ == ImageState.ToWait)
            {
                scale.x *= 1.2f;
                scale.y = 1.0f / scale.x;

                // x rises from about 0.69 through 0.83 to about 1.0, and the scale is then snapped
                // to exactly 1.
                if (scale.x >= 1.0f)
                {
                    scale.x = scale.y = 1.0f;
                    mImageState_ = ImageState.Wait;
                    // Restores the white color that incStamina or decStamina replaced with a
                    // yellow tint.
                    mImageTransform_.gameObject.GetComponent<Image>().color = Color.white;
                }
            }
            mImageTransform_.localScale = scale;
        }

        // Read after the recovery check, so the next frame compares against this frame's
        // countdown.
        mPrevSecondsForNextRecovery_ = SaveDataMgr.Instance.getSecondsForNextRecovery();
    }

    /// <summary>
    /// スタミナが回復した演出開始
    /// </summary>
    /// <param name="isPlaySE">回復SEを鳴らすかどうか</param>
    public void incStamina(bool isPlaySE = false)
    {
        //回復演出開始
        mImageState_ = ImageState.ScaleUpH;
        mImageTransform_.gameObject.GetComponent<Image>().color = new Color(1.0f, 1.0f, 0.5f);
        if (isPlaySE)
        {
            SoundMgr.Instance.playSE(Const.SE.UiStaminaRecover, 0.8f);
        }
    }

    /// <summary>
    /// スタミナが消費された演出開始
    /// </summary>
    public void decStamina()
    {
        //消費演出開始
        mImageState_ = ImageState.ScaleUpH;
        // Calling this mid-animation restarts at ScaleUpH from the current scale, not from 1.
        mImageTransform_.gameObject.GetComponent<Image>().color = new Color(1.0f, 1.0f, 0.5f);
    }
}
