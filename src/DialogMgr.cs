using UnityEngine;

/// <summary>
/// A dialog controller with five panels. Each setup method activates one panel, clears any stored
/// result and fills in the texts. A click queues its result together with a frame countdown, and
/// Update moves the result into mResult_ when the countdown ends. The caller then polls popResult,
/// which hands the result over once. For rewarded videos, onClickVideo hooks callbacks into
/// AdListener. Those callbacks only record the outcome, and Update applies it: it runs the stored
/// callback and shows the reward text, or restores the video buttons. Escape acts as Close.
/// </summary>
public class DialogMgr : MonoBehaviour
{
    public GameObject LvInfoPanel;
    public GameObject Alt1Panel;
    public GameObject ImgPanel;
    public GameObject RetryPanel;
    public GameObject NoStaminaPanel;

    /// <summary>
    /// The result ready for popResult.
    /// </summary>
    private Result mResult_ = Result.None;
    /// <summary>
    /// The clicked result waiting for its countdown to end.
    /// </summary>
    private Result mNextResult_ = Result.None;
    /// <summary>
    /// Frames left before mNextResult_ is moved into mResult_.
    /// </summary>
    private int mResultWait_ = 0;
    /// <summary>
    /// The ad video's progress. Any value other than None blocks button clicks.
    /// </summary>
    private RewardResult mRewardResult_ = RewardResult.None;
    /// <summary>
    /// Set by setupLvInfo, setupRetry and setupNoStamina, and called in Update when a video ends
    /// rewarded.
    /// </summary>
    System.Action mRewardedCallback_ = null;

    bool mIsLvInfoPlayButtonInitialized_ = false;
    /// <summary>
    /// The LvInfo play button's Y position, recorded on the first setupLvInfo call before any shift
    /// is applied.
    /// </summary>
    float mLvInfoPlayButtonDefaultY_;
    public enum Result
    {
        ClickLvInfoPlay,
        ClickAlt1Btn,
        ClickImgBtn,
        ClickRetryBtn,
        ClickCloseBtn,
        ClickNoStaminaOkBtn,
        None,
    }

    private enum RewardResult
    {
        Finished,    //!< 動画視聴完了(未報酬)
        Rewarded,    //!< 動画視聴完了＆報酬獲得
        Cancelled,   //!< 動画キャンセル
        None,        //!< なし

    }

    private void Awake()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        // Finished is left alone here; it waits for the close callback to become Rewarded or
        // Cancelled.
        if (mRewardResult_ == RewardResult.Rewarded || mRewardResult_ == RewardResult.Cancelled)
        {
            if (mRewardResult_ == RewardResult.Rewarded)
            { // 報酬がもらえるまで見たら
                if (mRewardedCallback_ != null)
                {
                    // GivenReward is read after this callback runs, so a value the callback stores
                    // there is the one shown below.
                    mRewardedCallback_();
                }

                LvInfoPanel.transform.Find("Video").Find("VideoButton").gameObject.SetActive(false);
                RetryPanel.transform.Find("VideoButton").gameObject.SetActive(false);
                NoStaminaPanel.transform.Find("VideoButton").gameObject.SetActive(false);
                if (Common.Static.GivenReward == Common.Const.Reward.GetStamina)
                {
                    // スタミナ回復の場合、Mapシーンに戻るのでダイアログ文の変更は行わない
                }
                else if (Common.Static.GivenReward != Common.Const.Reward.None)
                {
                    // The text key comes from the reward's enum position; for example,
                    // TrajectoryVisible uses cmn_reward_trajectory_visible.
                    string rewardTextKey = Common.Const.cRewardTextKey[(int)Common.Static.GivenReward];
                    LvInfoPanel.transform.Find("Video").Find("RewardText").gameObject.SetActive(true);
                    LvInfoPanel.transform.Find("Video").Find("RewardText").gameObject.GetComponent<UnityEngine.UI.Text>().text = ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText(rewardTextKey);

                    RetryPanel.transform.Find("Text").gameObject.SetActive(true);
                    RetryPanel.transform.Find("Text").gameObject.GetComponent<UnityEngine.UI.Text>().text = ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText(rewardTextKey);

                }
                else
                {
                    LvInfoPanel.transform.Find("Video").Find("RewardText").gameObject.SetActive(false);
                }
            }
            else
            { // Cancelled: the video buttons that onClickVideo hid come back, so the video can be tried again.
                LvInfoPanel.transform.Find("Video").Find("VideoButton").gameObject.SetActive(true);
                RetryPanel.transform.Find("VideoButton").gameObject.SetActive(true);
                NoStaminaPanel.transform.Find("VideoButton").gameObject.SetActive(true);
            }

            // Resetting to None makes this block run once per video and lets clicks through again.
            mRewardResult_ = RewardResult.None;
        }
        // While the countdown runs, Update returns before the Escape check, so Escape is ignored
        // during it.
        if (mResultWait_ > 0)
        {
            // A wait of 7 hands the result over on the seventh Update after the click.
            if (--mResultWait_ == 0)
            {
                mResult_ = mNextResult_;
                mNextResult_ = Result.None;
            }
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            onClickClose();
        }
    }

    private void OnEnable()
    {
        // Plays every time the dialog object is activated, not only the first time.
        SoundMgr.Instance.playSE(Common.Const.SE.DialogOpen);
    }

    /*
	 * 動画視聴完了時の処理.
	 * ※なお報酬が渡されるまで閉じても再生しても場合も完了コールバックが呼ばれる.
     */
    private void rewardCallback_()
    {
        // Runs from AdListener; Update does the actual work later.
        mRewardResult_ = RewardResult.Finished;
        Debug.Log("[DialogMgr] RewardBasedVideo Finished.");
    }

    /*
	 * 動画を閉じた時の処理.
	 * 視聴完了後に閉じた場合は報酬獲得、それ以外はキャンセルとする.
     */
    private void rewardClosedCallback_()
    {
        // Rewarded needs the finish callback to arrive before the close callback; a close without
        // it counts as a cancel.
        if (mRewardResult_ == RewardResult.Finished)
        { // 視聴完了後に閉じた場合
            mRewardResult_ = RewardResult.Rewarded;
            Debug.Log("[DialogMgr] Rewarded.");
        }
        else
        { // 視聴完了前に閉じた場合
            mRewardResult_ = RewardResult.Cancelled;
            Debug.Log("[DialogMgr] Reward cancelled.");
        }
    }

    public void setupLvInfo(int levelNo_, Common.Const.LevelState state, bool isRewardBasedVideoEnable, System.Action rewardedCallback)
    {
        LvInfoPanel.SetActive(true);
        Alt1Panel.SetActive(false);
        ImgPanel.SetActive(false);
        RetryPanel.SetActive(false);
        NoStaminaPanel.SetActive(false);
        mResult_ = Result.None;
        mNextResult_ = Result.None;
        // Example: level 20 gives 19 / 20 + 1 = 1, and level 21 gives 20 / 20 + 1 = 2.
        int worldNo = (levelNo_ - 1) / Common.Const.cLevelNumInWorld + 1;
        LvInfoPanel.transform.Find("WorldText").GetComponent<UnityEngine.UI.Text>().text = ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText("map_dlg_world") + " " + worldNo;
        LvInfoPanel.transform.Find("LevelText").GetComponent<UnityEngine.UI.Text>().text = ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText("map_dlg_level") + " " + levelNo_;

        // レベル名を表示する.Debug表示時のみ
        if (Debug.isDebugBuild)
        {
            LvInfoPanel.transform.Find("DevLevelNameText").gameObject.SetActive(true);
            LvInfoPanel.transform.Find("DevLevelNameText").GetComponent<UnityEngine.UI.Text>().text = "(" + Common.Const.cLevelName[levelNo_] + ")";
        }
        else
        {
            LvInfoPanel.transform.Find("DevLevelNameText").gameObject.SetActive(false);
        }

        // ステージの状態に合わせて星を表示
        LvInfoPanel.transform.Find("Stars").gameObject.SetActive(true);
        // These checks rely on the order of the LevelState values; Cleared2, for example, lights
        // the first two stars.
        LvInfoPanel.transform.Find("Stars").Find("Star_00").Find("Star_01").gameObject.SetActive(state >= Common.Const.LevelState.Cleared1);
        LvInfoPanel.transform.Find("Stars").Find("Star_10").Find("Star_11").gameObject.SetActive(state >= Common.Const.LevelState.Cleared2);
        LvInfoPanel.transform.Find("Stars").Find("Star_20").Find("Star_21").gameObject.SetActive(state >= Common.Const.LevelState.Cleared3);

        // 広告動画関係
        if (isRewardBasedVideoEnable)
        {
            LvInfoPanel.transform.Find("Video").gameObject.SetActive(true);
            LvInfoPanel.transform.Find("Video").Find("VideoButton").gameObject.SetActive(true);
            LvInfoPanel.transform.Find("Video").Find("RewardText").gameObject.SetActive(false);
            mRewardedCallback_ = rewardedCallback;
        }
        else
        {
            LvInfoPanel.transform.Find("Video").gameObject.SetActive(false);
            // Clearing it stops a callback left from an earlier setup from firing.
            mRewardedCallback_ = null;
        }

        // プレイボタンのY座標（広告動画が見れる状態かどうかで調整）
        if (!mIsLvInfoPlayButtonInitialized_)
        {
            // Recorded only once, so the 60-unit shift below never builds up over repeated calls.
            mLvInfoPlayButtonDefaultY_ = LvInfoPanel.transform.Find("LvInfoPlayButton").localPosition.y;
            mIsLvInfoPlayButtonInitialized_ = true;
            Debug.Log("[DialogMgr]DefaultY = " + mLvInfoPlayButtonDefaultY_);
        }
        Vector2 newPos = LvInfoPanel.transform.Find("LvInfoPlayButton").localPosition;
        // With no video, the play button moves up 60 units into the space the video button would
        // use.
        newPos.y = (isRewardBasedVideoEnable) ? mLvInfoPlayButtonDefaultY_ : mLvInfoPlayButtonDefaultY_ + 60f; // 60は動画ボタンの表示分
        LvInfoPanel.transform.Find("LvInfoPlayButton").localPosition = newPos;
    }

    public void setupAlt1(string textExp, string textBtn)
    {
        LvInfoPanel.SetActive(false);
        Alt1Panel.SetActive(true);
        ImgPanel.SetActive(false);
        RetryPanel.SetActive(false);
        NoStaminaPanel.SetActive(false);
        mResult_ = Result.None;
        mNextResult_ = Result.None;
        Alt1Panel.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = textExp;
        Alt1Panel.transform.Find("Alt1Button").Find("Content").Find("Text").GetComponent<UnityEngine.UI.Text>().text = textBtn;

        // 本来の用途（ログインボーナス以外）で紛れないようにするためボーナスコイン画像を非表示化
        Alt1Panel.transform.Find("LoginBonus").gameObject.SetActive(false);
    }

    public void setupLoginBonus(int bonusCoinNum)
    {
        // setupAlt1 hides LoginBonus, so it has to run first; the panel is shown again just below.
        setupAlt1(ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText("cmn_login_bonus"), ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText("cmn_ok"));

        // ログインボーナスのコイン数を表示
        Alt1Panel.transform.Find("LoginBonus").gameObject.SetActive(true);
        Alt1Panel.transform.Find("LoginBonus").Find("Text").GetComponent<UnityEngine.UI.Text>().text = ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText("game_coin_x") + bonusCoinNum;
    }


    public void setupImg(string img, string textExp, string textBtn)
    {
        LvInfoPanel.SetActive(false);
        Alt1Panel.SetActive(false);
        ImgPanel.SetActive(true);
        RetryPanel.SetActive(false);
        NoStaminaPanel.SetActive(false);
        mResult_ = Result.None;
        mNextResult_ = Result.None;
        ImgPanel.transform.Find("Image").GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("DialogImg/" + img);
        ImgPanel.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = textExp;
        ImgPanel.transform.Find("ImgButton").Find("Content").Find("Text").GetComponent<UnityEngine.UI.Text>().text = textBtn;
    }

    public void setupRetry(string textExp, System.Action rewardedCallback)
    {
        LvInfoPanel.SetActive(false);
        Alt1Panel.SetActive(false);
        ImgPanel.SetActive(false);
        RetryPanel.SetActive(true);
        NoStaminaPanel.SetActive(false);
        mResult_ = Result.None;
        mNextResult_ = Result.None;
        RetryPanel.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = textExp;
        RetryPanel.transform.Find("VideoButton").gameObject.SetActive(true); // リトライ時に広告動画関係はつねに有効
        // Always replaced, so no callback from an earlier panel stays behind.
        mRewardedCallback_ = rewardedCallback;
    }

    public void setupNoStamina(string textExp, bool isRewardBasedVideoEnable, System.Action rewardedCallback)
    {
        LvInfoPanel.SetActive(false);
        Alt1Panel.SetActive(false);
        ImgPanel.SetActive(false);
        RetryPanel.SetActive(false);
        NoStaminaPanel.SetActive(true);
        mResult_ = Result.None;
        mNextResult_ = Result.None;
        NoStaminaPanel.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = textExp;

        // 広告動画関係
        if (isRewardBasedVideoEnable)
        {
            // With video enabled, the OK button is hidden, leaving the video or Close as the ways
            // out.
            NoStaminaPanel.transform.Find("NoStaminaOkButton").gameObject.SetActive(false);
            NoStaminaPanel.transform.Find("VideoButton").gameObject.SetActive(true);
            mRewardedCallback_ = rewardedCallback;
        }
        else
        {
            NoStaminaPanel.transform.Find("NoStaminaOkButton").gameObject.SetActive(true);
            NoStaminaPanel.transform.Find("VideoButton").gameObject.SetActive(false);
            mRewardedCallback_ = null;
        }
    }

    public void onClickLvInfoPlay()
    {
        // A click is ignored while an earlier click's result is still counting down.
        if (mNextResult_ != Result.None)
        {
            return;
        }
        // 広告動画を見ている最中は操作無効に.
        if (mRewardResult_ != RewardResult.None)
        {
            return;
        }
        mNextResult_ = Result.ClickLvInfoPlay;
        // With targetFrameRate 30, 30 / 4 = 7 frames pass before popResult sees the click.
        mResultWait_ = Application.targetFrameRate / 4;
        SoundMgr.Instance.playSE(Common.Const.SE.DialogClick);
    }
    /// <summary>
    /// Same guards and delay as onClickLvInfoPlay.
    /// </summary>
    public void onClickAlt1C()
    {
        if (mNextResult_ != Result.None)
        {
            return;
        }
        // 広告動画を見ている最中は操作無効に.
        if (mRewardResult_ != RewardResult.None)
        {
            return;
        }
        mNextResult_ = Result.ClickAlt1Btn;
        mResultWait_ = Application.targetFrameRate / 4;
        SoundMgr.Instance.playSE(Common.Const.SE.DialogClick);
    }
    /// <summary>
    /// Same guards and delay as onClickLvInfoPlay.
    /// </summary>
    public void onClickImg()
    {
        if (mNextResult_ != Result.None)
        {
            return;
        }
        // 広告動画を見ている最中は操作無効に.
        if (mRewardResult_ != RewardResult.None)
        {
            return;
        }
        mNextResult_ = Result.ClickImgBtn;
        mResultWait_ = Application.targetFrameRate / 4;
        SoundMgr.Instance.playSE(Common.Const.SE.DialogClick);
    }

    /// <summary>
    /// Same guards and delay as onClickLvInfoPlay.
    /// </summary>
    public void onClickRetry()
    {
        if (mNextResult_ != Result.None)
        {
            return;
        }
        // 広告動画を見ている最中は操作無効に.
        if (mRewardResult_ != RewardResult.None)
        {
            return;
        }
        mNextResult_ = Result.ClickRetryBtn;
        mResultWait_ = Application.targetFrameRate / 4;
        SoundMgr.Instance.playSE(Common.Const.SE.DialogClick);
    }

    /// <summary>
    /// Same guards and delay as onClickLvInfoPlay.
    /// </summary>
    public void onClickNoStaminaOk()
    {
        if (mNextResult_ != Result.None)
        {
            return;
        }
        // 広告動画を見ている最中は操作無効に.
        if (mRewardResult_ != RewardResult.None)
        {
            return;
        }
        mNextResult_ = Result.ClickNoStaminaOkBtn;
        mResultWait_ = Application.targetFrameRate / 4;
        SoundMgr.Instance.playSE(Common.Const.SE.DialogClick);
    }

    public void onClickVideo()
    {
        if (mNextResult_ != Result.None)
        {
            return;
        }
        // 広告動画を見ている最中は操作無効に.
        if (mRewardResult_ != RewardResult.None)
        {
            return;
        }
        Debug.Log("[DialogMgr] onClickVideo() >>>>>>>>>>>");

        // 報酬付き動画を見る
        mRewardResult_ = RewardResult.None;
        // The callbacks are registered before ShowRewardBasedVideo, so both are in place when the
        // video reports back.
        ELDETEC.AdListener.Instance.userCallbackOnReward = rewardCallback_; // 完了コールバック
        ELDETEC.AdListener.Instance.userCallbackOnRewardClose = rewardClosedCallback_; // 閉じるコールバック
        ELDETEC.AdListener.Instance.ShowRewardBasedVideo();

        // All three video buttons are hidden whichever panel is showing. Update shows them again
        // only when the video is cancelled.
        LvInfoPanel.transform.Find("Video").Find("VideoButton").gameObject.SetActive(false);
        RetryPanel.transform.Find("VideoButton").gameObject.SetActive(false);
        NoStaminaPanel.transform.Find("VideoButton").gameObject.SetActive(false);

        Debug.Log("[DialogMgr] onClickVideo() <<<<<<<<<<<");
    }

    /// <summary>
    /// Sets the result at once, with no guard or delay. A pending mNextResult_ is not cleared and
    /// still lands in mResult_ when its countdown ends.
    /// </summary>
    public void onClickClose()
    {
        mResult_ = Result.ClickCloseBtn;
        SoundMgr.Instance.playSE(Common.Const.SE.DialogCancel);
    }

    /// <summary>
    /// Each result is returned once; the next call gives None until another result arrives.
    /// </summary>
    public Result popResult()
    {
        Result ret = mResult_;
        mResult_ = Result.None;
        return ret;
    }
}
