/*
 * Runs one level's play session as a state machine. Update advances a per-state clock and
 * dispatches to one handler per GameState, and SetGameState_ records the previous state and zeroes
 * that clock, so each state's timed steps count from its own entry. Start finds the scene objects,
 * shows the world and level numbers and begins in CheckImgDialog, which shows any image dialogs
 * from the level data before play starts. During Game, zero enemies leads to Cleared and a dead
 * player to Failed; each result screen reveals its parts at fixed times, then shows buttons and
 * saves progress. Dialog states read DialogMgr results and either resume the previous state or
 * leave the scene, and retry and next spend stamina behind the mIsTransitScene_ guard.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameMgr : MonoBehaviour
{
    /// <summary>
    /// Each value selects one Update*_ handler in Update; CantRetry and CantPlayNext share one
    /// handler.
    /// </summary>
    public enum GameState
    {
        CheckImgDialog = 0,
        ImgDialog,
        Game,
        Pause,
        Cleared,
        Failed,
        CantRetry,
        CantPlayNext,
        BeforePowerUpVideo,
        AfterPowerUpVideo,
    }

    // External
    public GameObject mDialogMgr = null;
    /// <summary>
    /// Start resolves the message, star, coin and button objects by child name under this canvas;
    /// if it is null, those fields stay null.
    /// </summary>
    public GameObject mMsgCanvas = null;

    // Component
    private DialogMgr mDialogMgrScript_;

    // Variable
    private TMXLoad.DialogData mDialogData_;
    private GameObject mEnemyMgr_;
    private EnemyMgr mEnemyMgrScript_;
    private GameObject mPlayer_;
    private Player mPlayerScript_;
    private GameObject mWorldLevel_;
    private GameObject mMsgWorld_;
    private GameObject mMsgLevel_;
    private GameObject mMsgCleared_;
    private GameObject mStarRoot_;
    private GameObject mStar0_;
    private GameObject mStar1_;
    private GameObject mStar2_;
    private GameObject mMsgBonus_;
    private GameObject mMsgFailed_;
    private GameObject mImgCoin_;
    private GameObject mImgStamina_;
    private GameObject mButtonPanelAlt3_;
    private GameObject mButtonPanelAlt2_;
    private GameObject mButtonPanelAlt1_;
    private GameObject[] mTextCoinNum_;
    /// <summary>
    /// Compared with mPreGameState_, this changes only through SetGameState_.
    /// </summary>
    private GameState mCurGameState_ = GameState.CheckImgDialog;
    /// <summary>
    /// The state a closing dialog returns to. SetGameState_ overwrites it on every change, so it
    /// holds one step of history.
    /// </summary>
    private GameState mPreGameState_ = GameState.CheckImgDialog;
    /// <summary>
    /// Index into the level's dialog data; it grows by one for each dismissed image dialog.
    /// </summary>
    private int mImgDialogIndex_ = 0;
    /// <summary>
    /// Seconds spent in CheckImgDialog, counted apart from the state clock and not reset by
    /// SetGameState_.
    /// </summary>
    private float mImgDialogWait_ = 0.0f;
    /// <summary>
    /// Both flags true earns three stars and the bonus coins, and one of them earns two stars.
    /// Other scripts clear them through setNoDamageFailed and setKillAllFailed.
    /// </summary>
    private bool mIsNoDamage_ = true;
    private bool mIsKillAll_ = true;
    /// <summary>
    /// Per-state clock zeroed by SetGameState_. IsTimeJustPassed_ compares it with mPreGameTime_ to
    /// find the frame that crosses a mark.
    /// </summary>
    private float mCurGameTime_ = 0.0f;
    private float mPreGameTime_ = 0.0f;
    /// <summary>
    /// Set when the clear message appears, from the save state read before this clear is saved.
    /// </summary>
    private bool mIs1stClear_ = false;
    /// <summary>
    /// Coins collected this run.
    /// </summary>
    private int mCoinNum_ = 0;
    /// <summary>
    /// All-stars bonus, which stays 0 unless the bonus step of the clear screen runs.
    /// </summary>
    private int mBonusCoinNum_ = 0;
    /// <summary>
    /// Number currently displayed while the clear screen counts coins up toward mCoinNum_ +
    /// mBonusCoinNum_.
    /// </summary>
    private int mUICoinNum_ = 0;
    // Flag
    private bool mIsTransitScene_ = false;

    /// <summary>
    /// Unity runs Awake before any Start in the scene, so the texts are loaded before Start applies
    /// them and builds the world and level labels.
    /// </summary>
    void Awake()
    {
        // 翻訳ファイル読み込み
        ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.Read("Texts/game_texts");
    }

    // Use this for initialization
    void Start()
    {
        // 翻訳適用
        ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.ApplyAllUIText();

        // ゲームオブジェクト探索
        GameObject goMapCreator = GameObject.Find("MapCreator");

        // Get component.
        if (mDialogMgr != null) {
            mDialogMgrScript_ = mDialogMgr.GetComponent<DialogMgr>();
        }

        // Set variable.
        if (goMapCreator != null) {
            // The dialog list for this level. UpdateCheckImgDialog_ walks it by mImgDialogIndex_.
            mDialogData_ = goMapCreator.GetComponent<TMXLoad>().getDialogData();
        }
        mEnemyMgr_ = GameObject.Find("EnemyMgr");
        if (mEnemyMgr_ != null) {
            mEnemyMgrScript_ = mEnemyMgr_.GetComponent<EnemyMgr>();
        }
        mPlayer_ = GameObject.Find("Player");
        if (mPlayer_ != null) {
            mPlayerScript_ = mPlayer_.GetComponent<Player>();

            bool visible = false;
            // The bullet trajectory is shown when the level data asks for it, or when the reward
            // from a rewarded video is the visible trajectory.
            if (goMapCreator != null && goMapCreator.GetComponent<TMXLoad>().isBulletTrajectoryVisible()) {
                visible = true;
            } else if (Common.Static.GivenReward == Common.Const.Reward.TrajectoryVisible) {
                visible = true;
            }
            mPlayerScript_.setBulletTrajectoryVisible(visible);
        }
        if (mMsgCanvas != null) {
            mWorldLevel_ = mMsgCanvas.transform.Find("WorldLevel").gameObject;
            mMsgWorld_ = mWorldLevel_.transform.Find("WorldText").gameObject;
            mMsgLevel_ = mWorldLevel_.transform.Find("LevelText").gameObject;
            mMsgCleared_ = mMsgCanvas.transform.Find("MsgCleared").gameObject;
            mStarRoot_ = mMsgCleared_.transform.Find("Stars").gameObject;
            mStar0_ = mStarRoot_.transform.Find("Star_00").Find("Star_01").gameObject;
            mStar1_ = mStarRoot_.transform.Find("Star_10").Find("Star_11").gameObject;
            mStar2_ = mStarRoot_.transform.Find("Star_20").Find("Star_21").gameObject;
            mMsgBonus_ = mStarRoot_.transform.Find("MsgBonus").gameObject;
            mMsgFailed_ = mMsgCanvas.transform.Find("MsgFailed").gameObject;
            mImgCoin_ = mMsgCleared_.transform.Find("ImgCoin").gameObject;
            mImgStamina_ = mMsgCleared_.transform.Find("ImgStamina").gameObject;
            mButtonPanelAlt3_ = mMsgCanvas.transform.Find("ButtonPanelAlt3").gameObject;
            mButtonPanelAlt2_ = mMsgCanvas.transform.Find("ButtonPanelAlt2").gameObject;
            mButtonPanelAlt1_ = mMsgCanvas.transform.Find("ButtonPanelAlt1").gameObject;

            // The coin count goes to two text objects, the second nested under the first.
            // SetUICoinNum_ writes the same number to both.
            mTextCoinNum_ = new GameObject[2];
            mTextCoinNum_[0] = mImgCoin_.transform.Find("TextNum").gameObject;
            mTextCoinNum_[1] = mTextCoinNum_[0].transform.Find("TextNum_").gameObject;

            // Level numbers start at 1. If cLevelNumInWorld is 10, level 10 gives (9 / 10) + 1 = 1
            // and level 11 gives (10 / 10) + 1 = 2.
            int worldNo = (Common.Static.SelectedLevelNo - 1) / Common.Const.cLevelNumInWorld + 1;
            mMsgWorld_.GetComponent<Text>().text = ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText("map_dlg_world") + " " + worldNo;
            mMsgLevel_.GetComponent<Text>().text = ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText("map_dlg_level") + " " + Common.Static.SelectedLevelNo;
        }

        // Set game state.
        SetGameState_(GameState.CheckImgDialog);

        // Set "IsNoDamage flag" and "IsKillAll flag" and "time"
        mIsNoDamage_ = true;
        mIsKillAll_ = true;
        // The run starts with no coins. addCoin adds to it, and the clear screen animates and
        // saves the total.
        mCoinNum_ = 0;
        mBonusCoinNum_ = 0;
        mUICoinNum_ = 0;
        // Shows 0 before any coin is picked up.
        SetUICoinNum_(mUICoinNum_);

        // Play bgm.
        if (!SoundMgr.Instance.isBgmPlaying()) {
            // Music already playing is left alone rather than started again when the Game scene
            // reloads.
            SoundMgr.Instance.playBgm(Common.Const.BGM.Game);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Update time
        mPreGameTime_ = mCurGameTime_;
        // Time.deltaTime is scaled by Time.timeScale, so while StopTime_ has set the pause scale
        // the state clock advances at that scale.
        mCurGameTime_ += Time.deltaTime;
        
        // Update game state.
        switch (mCurGameState_) {
            case GameState.CheckImgDialog: UpdateCheckImgDialog_(); break;
            case GameState.ImgDialog: UpdateImgDialog_(); break;
            case GameState.Game: UpdateGame_(); break;
            case GameState.Pause: UpdatePause_(); break;
            case GameState.Cleared: UpdateCleared_(); break;
            case GameState.Failed: UpdateFailed_(); break;
            case GameState.CantRetry: UpdateCantRetryLevel_(); break;
            case GameState.CantPlayNext: UpdateCantPlayNextLevel_(); break;
            case GameState.BeforePowerUpVideo: UpdateBeforePowerUpVideo_(); break;
            case GameState.AfterPowerUpVideo: UpdateAfterPowerUpVideo_(); break;
        }
    }

    /// <summary>
    /// The clear check comes first, so a frame where the last enemy dies together with the player
    /// counts as cleared. Pausing happens only when neither result applies.
    /// </summary>
    private void UpdateGame_()
    {
        bool isPause = Input.GetKeyDown( KeyCode.Escape );

        // Goto be cleared game.
        if (mEnemyMgrScript_.getEnemyNum() == 0) {
            SetGameState_( GameState.Cleared );

        // Goto failed game.
        } else if (!mPlayerScript_.isAlive()) {
            SetGameState_( GameState.Failed );

        // Goto pausing.
        } else if (isPause) {
            // Pause_ runs before SetGameState_ so that mPreGameState_ becomes Game, which
            // UpdatePause_ returns to when the dialog closes.
            Pause_(true);
            SetGameState_( GameState.Pause );
        }
    }

    /// <summary>
    /// Shows the clear screen on the state clock. At 1.0s the message and stars frame appear; coins
    /// count up from 1.5s to 2.0s; stars appear at 2.5, 2.75 and 3.0s. With all stars, bonus coins
    /// start at 4.0s and count up by 4.5s, then the first-clear stamina arrives at 5.0s. Because of
    /// the else-if chain, each frame runs only the earliest stage that is still unfinished.
    /// </summary>
    private void UpdateCleared_()
    {
        // A shown button panel is the clear screen's run-once flag: once one is active, coming
        // back from a dialog replays no step, gift, ad or save.
        if (mButtonPanelAlt3_.activeInHierarchy || mButtonPanelAlt2_.activeInHierarchy || mButtonPanelAlt1_.activeInHierarchy) {
            return;
        }

        // Every stage that is still running leaves nextTimeWaitTime at this value, far beyond the
        // stage times, so the ad and the button block below wait until the last branch sets a real
        // time.
        const float winWaitTime = 99.0f;
        float nextTimeWaitTime = winWaitTime;

        if (mMsgCleared_.activeInHierarchy == false) {
            if (IsTimeJustPassed_(1.0f)) {
                mMsgCleared_.SetActive(true);
                mStarRoot_.SetActive(true);
                mPlayerScript_.run();
                SoundMgr.Instance.playSE(Common.Const.SE.GameClear);

                // Save complete data.
                string saveKey = Common.Const.cLevelName[Common.Static.SelectedLevelNo];
                Common.Const.LevelState curState = SaveDataMgr.Instance.getLevelState(saveKey);
                // Read before the save at the end of this method, so it reflects clears from
                // earlier sessions only.
                mIs1stClear_ = ( curState < Common.Const.LevelState.Cleared1 );
            }
        } else if (mUICoinNum_ < mCoinNum_) {
            if (IsTimeJustPassed_(1.5f)) {
                mImgCoin_.SetActive(true);
            }
            // Example with 10 coins: at 1.75s the rate is (1.75 - 1.5) / 0.5 = 0.5, so 5 coins are
            // shown. From 2.0s the rate is clamped to 1 and the full 10 are shown.
            float rate = (mCurGameTime_ - 1.5f) / 0.5f;
            rate = Mathf.Clamp(rate, 0.0f, 1.0f);

            int preUiCoinNum = mUICoinNum_;
            mUICoinNum_ = (int)(mCoinNum_ * rate);

            SetUICoinNum_(mUICoinNum_);

            // The add-coin sound plays only on frames where the displayed number rises, not on
            // every frame of the count.
            if (mUICoinNum_ > preUiCoinNum) {
                SoundMgr.Instance.playSE(Common.Const.SE.GameAddCoin);
            }
        } else if (mCurGameTime_ < 4.0f) {
            if (IsTimeJustPassed_(2.5f)) {
                mStar0_.SetActive(true);
                SoundMgr.Instance.playSE(Common.Const.SE.GameStarGet);
            }
            if (IsTimeJustPassed_(2.75f)) {
                if (mIsNoDamage_ || mIsKillAll_) {
                    mStar1_.SetActive(true);
                    SoundMgr.Instance.playSE(Common.Const.SE.GameStarGet);
                }
            }
            if (IsTimeJustPassed_(3.0f)) {
                if (mIsNoDamage_ && mIsKillAll_) {
                    mStar2_.SetActive(true);
                    SoundMgr.Instance.playSE(Common.Const.SE.GameStarGet);
                }
            }
        } else if (mIsNoDamage_ && mIsKillAll_) {
            if (mMsgBonus_.activeInHierarchy == false) {
                if (IsTimeJustPassed_(4.0f)) {
                    mMsgBonus_.SetActive(true);
                    // The bonus equals the level number, so level 7 pays 7 coins.
                    mBonusCoinNum_ = Common.Static.SelectedLevelNo;
                    if (mBonusCoinNum_ == 0) {
                        // For 0-0 level.
                        mBonusCoinNum_ = 1;
                    }
                    SoundMgr.Instance.playSE(Common.Const.SE.GameStarBonus);
                }
            } else if (mUICoinNum_ < mCoinNum_ + mBonusCoinNum_) {
                // Example with a bonus of 7: at 4.25s, 7 * 0.25 / 0.5 = 3.5 truncates to 3, so
                // mCoinNum_ + 3 is shown. The clamp holds the total at 7 from 4.5s on.
                int diffCoinNum = (int)(mBonusCoinNum_ * (mCurGameTime_ - 4.0f) / 0.5f);
                diffCoinNum = Mathf.Clamp(diffCoinNum, 0, mBonusCoinNum_);

                int preUiCoinNum = mUICoinNum_;
                mUICoinNum_ = mCoinNum_ + diffCoinNum;

                SetUICoinNum_(mUICoinNum_);

                if (mUICoinNum_ > preUiCoinNum) {
                    SoundMgr.Instance.playSE(Common.Const.SE.GameAddCoin);
                }
            } else if (mIs1stClear_ && !SaveDataMgr.Instance.IsStaminaInf) {
                if (IsTimeJustPassed_(5.0f)) {
                    mImgStamina_.SetActive(true);
                    SoundMgr.Instance.playSE(Common.Const.SE.GameStaminaGet);
                    SaveDataMgr.Instance.incStamina();
                }
                // Setting the wait time to 5.5s puts the ad at 5.5s and the buttons at 6.0s.
                nextTimeWaitTime = 5.5f;
            } else {
                nextTimeWaitTime = 5.0f;
            }
        } else if (mIs1stClear_ && !SaveDataMgr.Instance.IsStaminaInf) {
            if (IsTimeJustPassed_(4.0f)) {
                mImgStamina_.SetActive(true);
                SoundMgr.Instance.playSE(Common.Const.SE.GameStaminaGet);
                SaveDataMgr.Instance.incStamina();
            }
            nextTimeWaitTime = 4.5f;
        } else {
            // Worst run with no bonus and no stamina: the ad comes at 4.0s and the buttons at
            // 4.5s.
            nextTimeWaitTime = 4.0f;
        }

        // Show interstitial ad
        if (IsTimeJustPassed_(nextTimeWaitTime)) {
            if (ELDETEC.AdListener.Instance != null && !SaveDataMgr.Instance.IsAdsDisable) {
                ELDETEC.AdListener.Instance.ShowInterstitialByRate();
            }
        }

        // This block shows a button panel, so it and the coin add and save run once (see the top).
        if (mCurGameTime_ >= nextTimeWaitTime + 0.5f) {

            // The shop panel is required on a first clear of the shop-opening level or of any
            // level number divisible by cLevelNumInWorld, which by the worldNo formula in Start is
            // the last level of a world.
            bool isShopVideoRequired = ( mIs1stClear_ && ( (Common.Static.SelectedLevelNo == Common.Const.cShopOpenLevelIndex) || (Common.Static.SelectedLevelNo % Common.Const.cLevelNumInWorld == 0) ) );
            // At cLevelMax there is no next key, so isNextLevelUnplayed is false and the
            // two-button panel is used.
            string nextSaveKey = ( Common.Static.SelectedLevelNo < Common.Const.cLevelMax ? Common.Const.cLevelName[Common.Static.SelectedLevelNo + 1] : null );
            bool isNextLevelUnplayed = ( (nextSaveKey != null) && (SaveDataMgr.Instance.getLevelState(nextSaveKey) < Common.Const.LevelState.Played) );

            // Set active buttons.
            if (isShopVideoRequired) {
                // The panels are checked in order, so shop + OK takes precedence over the retry
                // panel.
                mButtonPanelAlt1_.SetActive(true);   // Shop + OK
            } else if (isNextLevelUnplayed) {
                mButtonPanelAlt3_.SetActive(true);   // '<' + 'Retry' + '>'
            } else {
                mButtonPanelAlt2_.SetActive(true);   // '<' + '>'
            }
            
            // Disable back button.
            GameObject backButtonCanvas = GameObject.Find("BackButtonCanvas");
            backButtonCanvas.SetActive(false);

            // Save level and app infomation.
            SaveDataMgr saveData = SaveDataMgr.Instance;
            if (saveData != null) {
                // Set complete level data.
                Common.Const.LevelState saveState = Common.Const.LevelState.Cleared1;
                // Star logic matches the star display: both flags give Cleared3, one gives
                // Cleared2, and none gives Cleared1.
                if (mIsNoDamage_ && mIsKillAll_) {
                    saveState = Common.Const.LevelState.Cleared3;
                } else if (mIsNoDamage_ || mIsKillAll_) {
                    saveState = Common.Const.LevelState.Cleared2;
                } else {
                    saveState = Common.Const.LevelState.Cleared1;
                }
                string saveKey = Common.Const.cLevelName[Common.Static.SelectedLevelNo];
                saveData.tryUpdateLevelState(saveKey, saveState);

                // Save coins.
                saveData.addCoinNum(mCoinNum_ + mBonusCoinNum_);

                // Save game datas.
                saveData.save();
            }
        }
    }

    /// <summary>
    /// After the steps finish, the state stays Failed with the panel shown. The Retry, Next and
    /// Back buttons drive what happens next.
    /// </summary>
    private void UpdateFailed_()
    {
        // The shown button panel is the fail screen's run-once flag, as on the clear screen.
        if (mButtonPanelAlt2_.activeInHierarchy) {
            return;
        }

        if (IsTimeJustPassed_(1.0f)) {
            mMsgFailed_.SetActive(true);
        }

        // Show interstitial ad
        if (IsTimeJustPassed_(1.5f)) {
            if (ELDETEC.AdListener.Instance != null && !SaveDataMgr.Instance.IsAdsDisable) {
                ELDETEC.AdListener.Instance.ShowInterstitialByRate();
            }
        }

        // The fail screen runs one-shot steps: the message at 1.0s, an ad at 1.5s, and at 2.0s the
        // buttons and a save that marks the level as Played. None runs again once the buttons show.
        if (IsTimeJustPassed_(2.0f)) {
            mButtonPanelAlt2_.SetActive(true);

            // Disable back button.
            GameObject backButtonCanvas = GameObject.Find("BackButtonCanvas");
            backButtonCanvas.SetActive(false);

            // Save level and game infomation.
            SaveDataMgr saveData = SaveDataMgr.Instance;
            if (saveData != null) {
                // Set complete level data.
                string saveKey = Common.Const.cLevelName[Common.Static.SelectedLevelNo];
                // The save runs once because the early return at the top stops this block on later
                // frames.
                saveData.tryUpdateLevelState(saveKey, Common.Const.LevelState.Played);

                // Save game datas.
                saveData.save();
            }
        }
    }

    /// <summary>
    /// Shared by both stamina-empty dialogs. Any result closes the dialog, restores time and
    /// returns to mPreGameState_, which is the result screen. Because that screen's button panel is
    /// still active, its handler returns at once and replays nothing.
    /// </summary>
    private void UpdateCantRetryLevel_()
    {
        // Pop result.
        DialogMgr.Result result = mDialogMgrScript_.popResult();

        // Interact buttons.
        if (result != DialogMgr.Result.None) {
            // Finish pausing.
            mDialogMgr.SetActive(false);
            StopTime_(false);
            // After this call mPreGameState_ holds the dialog state, not the result screen.
            SetGameState_(mPreGameState_);
        }
    }

    private void UpdateCantPlayNextLevel_()
    {
        UpdateCantRetryLevel_();
    }

    /// <summary>
    /// The close button returns to the result screen. Any other result retries without a video.
    /// </summary>
    private void UpdateBeforePowerUpVideo_()
    {
        // Pop result.
        DialogMgr.Result result = mDialogMgrScript_.popResult();

        // Interact buttons.
        if (result != DialogMgr.Result.None) {
            // A reward granted by the video does not arrive here: onRewardedPowerUp_ moves
            // straight to AfterPowerUpVideo.
            if (result == DialogMgr.Result.ClickCloseBtn) {
                // Finish pausing.
                mDialogMgr.SetActive(false);
                StopTime_(false);
                SetGameState_(mPreGameState_);
            } else {
                // Retry game.
                retryLevel_();
            }
        }
    }

    /// <summary>
    /// Any button retries. The chosen reward stays in Common.Static.GivenReward for the reloaded
    /// scene, whose Start reads it (for example TrajectoryVisible).
    /// </summary>
    private void UpdateAfterPowerUpVideo_()
    {
        // Pop result.
        DialogMgr.Result result = mDialogMgrScript_.popResult();

        // Interact buttons.
        if (result != DialogMgr.Result.None) {
            // Retry game.
            retryLevel_();
        }
    }

    private void UpdatePause_()
    {
        // Pop result.
        DialogMgr.Result result = mDialogMgrScript_.popResult();

        // Interact buttons.
        if (result != DialogMgr.Result.None) {
            // The Alt1 button, labelled by the back-to-map text in Pause_, leaves for level select
            // with an interstitial. Any other result resumes.
            if (result == DialogMgr.Result.ClickAlt1Btn) {
                // Finish pausing with goto level select.
                Pause_(false);
                returnToLevelSelectScene_(true);
            } else {
                // Finish pausing.
                Pause_(false);
                // mPreGameState_ is Game here, because both pause paths enter Pause from Game.
                SetGameState_(mPreGameState_);
            }
        }
    }

    /// <summary>
    /// Always pairs showing or hiding the dialog with StopTime_, so the player script and level
    /// colliders are off exactly while the pause dialog is up.
    /// </summary>
    private void Pause_(bool isPause)
    {
        if (isPause) {
            Debug.Log("GameMgrScript.Pause( true )");

            mDialogMgr.SetActive(true);
            mDialogMgrScript_.setupAlt1(
                ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText("cmn_dlg_back_to_map") ,
                ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText("cmn_back")
                );
            StopTime_(true);
        } else {
            Debug.Log("GameMgrScript.Pause( false )");

            mDialogMgr.SetActive(false);
            StopTime_(false);
        }
    }

    /// <summary>
    /// The world and level banner appears at 0.2s. At 2.0s it hides, and either the next image
    /// dialog opens with time stopped or play begins. Dialogs are shown in index order until
    /// isExistData returns false.
    /// </summary>
    private void UpdateCheckImgDialog_()
    {
        mImgDialogWait_ += Time.deltaTime;
        // Resetting the wait to 0 lets the 2.0s wait start over for the next dialog, but
        // UpdateImgDialog_ skips that wait by presetting 2.0.
        if (2.0f <= mImgDialogWait_) {
            mImgDialogWait_ = 0.0f;
            if (mDialogData_.isExistData(mImgDialogIndex_)) {
                mDialogMgr.SetActive(true);
                mDialogMgrScript_.setupImg(
                    mDialogData_.getImgName(mImgDialogIndex_) ,
                    ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText(mDialogData_.getExpText(mImgDialogIndex_)) ,
                    ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText(mDialogData_.getBtnText(mImgDialogIndex_))
                );
                StopTime_(true);
                SetGameState_(GameState.ImgDialog);
            } else {
                // This also restores the time scale and re-enables the player and colliders, which
                // covers levels with no image dialog at all.
                StopTime_(false);
                SetGameState_(GameState.Game);
            }
            mWorldLevel_.SetActive(false);
        } else if ((0.2f <= mImgDialogWait_) && (mWorldLevel_.activeInHierarchy == false)) {
            mWorldLevel_.SetActive(true);
        }
    }

    private void UpdateImgDialog_()
    {
        // Pop result.
        DialogMgr.Result result = mDialogMgrScript_.popResult();

        // Interact buttons.
        if (result != DialogMgr.Result.None) {
            // Finish ImgDialog.
            mDialogMgr.SetActive(false);
            mImgDialogIndex_ += 1;
            StopTime_(false);
            SetGameState_(GameState.CheckImgDialog);
            // Presetting the full wait and calling the check directly opens the next dialog, or
            // starts play, on the same frame. The banner does not show again.
            mImgDialogWait_ = 2.0f;
            UpdateCheckImgDialog_();
        }
    }

    /// <summary>
    /// Besides changing Time.timeScale, this toggles the player script and every Collider2D under
    /// the "Level" object. With Unity's default, colliders on inactive objects aren't returned, so
    /// they are left as they are.
    /// </summary>
    private void StopTime_(bool isStop)
    {
        if (isStop) {
            Time.timeScale = Common.Const.cTimeScale_Pause;
            mPlayerScript_.enabled = false;
            Collider2D[] colliders = GameObject.Find("Level").transform.GetComponentsInChildren<Collider2D>();
            foreach (Collider2D col in colliders) {
                col.enabled = false;
            }
        } else {
            Time.timeScale = Common.Const.cTimeScale_Default;
            mPlayerScript_.enabled = true;
            Collider2D[] colliders = GameObject.Find("Level").transform.GetComponentsInChildren<Collider2D>();
            foreach (Collider2D col in colliders) {
                col.enabled = true;
            }
        }
    }

    private void SetGameState_(GameState state)
    {
        Debug.Log("SetGameState( "+state+" )");
        // Zeroing both clocks makes the IsTimeJustPassed_ marks of the new state count from its
        // entry.
        mPreGameState_ = mCurGameState_;
        mCurGameState_ = state;
        mCurGameTime_ = 0.0f;
        mPreGameTime_ = 0.0f;
    }

    /// <summary>
    /// True on exactly one frame: the frame where the state clock first reaches time. Because
    /// SetGameState_ zeroes both clocks, a check at 0 never fires, and each later mark fires at
    /// most once each time a state is entered.
    /// </summary>
    private bool IsTimeJustPassed_(float time)
    {
        // Example: with the previous frame at 0.98 and the current at 1.01, a mark of 1.0 fires.
        // On the next frame 1.01 is no longer below 1.0.
        if (mPreGameTime_ < time && mCurGameTime_ >= time) {
            return true;
        } else {
            return false;
        }
    }

    private void SetUICoinNum_(int num)
    {
        foreach (GameObject textCoinNum in mTextCoinNum_) {
            textCoinNum.GetComponent<Text>().text = ""+num;
        }
    }

    /*
     * Private mothods.
     */
    private void returnToLevelSelectScene_(bool isShowInterstitial)
    {
        // The flag is shared with retryLevel_ and playNextLevel_, so repeated clicks or a second
        // button can't start a second transition.
        if (mIsTransitScene_) {
            return;
        }

        mIsTransitScene_ = true;
        SceneMgr.Instance.transitToLevelSelectScene(isShowInterstitial, true);
    }

    /*
     * Coroutine methods.
     */
    private IEnumerator delayMethod_(float waitTime, System.Action action)
    {
        // WaitForSeconds counts scaled time, which is why retryLevel_ and playNextLevel_ restore
        // the default time scale before starting this.
        yield return new WaitForSeconds(waitTime);
        action();
    }

    /*
     * Public methods.
     */
    public GameState getGameState()
    {
        return mCurGameState_;
    }

    public void setNoDamageFailed()
    {
        // Nothing sets these flags back to true except Start, so one failure lasts for the whole
        // run.
        mIsNoDamage_ = false;
    }

    public void setKillAllFailed()
    {
        mIsKillAll_ = false;
    }

    public void addCoin(int num)
    {
        // Read only by the clear screen, which animates the total and saves it with the bonus.
        mCoinNum_ += num;
    }

    /* Button callbacks */
    public void onClickPauseButton()
    {
        // Skip process if game isn't playing.
        if (mCurGameState_ != GameState.Game) {
            return;
        }

        // Same order as the Escape path in UpdateGame_, so the pause resumes into Game.
        Pause_(true);
        SetGameState_(GameState.Pause);
    }

    public void onClickBackButton()
    {
        // The interstitial is skipped here, unlike the pause dialog's back-to-map. The result
        // screens hide the back-button canvas.
        returnToLevelSelectScene_(false);
        SoundMgr.Instance.playSE(Common.Const.SE.DialogCancel);
    }

    public void onClickNextButton()
    {
        // Reset hidden flag.
        Common.Static.GivenReward = Common.Const.Reward.None;

        // Check if has free rewarded.
        if (SaveDataMgr.Instance.isStaminaEmpty()) {
            // With no stamina the level doesn't change. The dialog offers a rewarded video, and
            // its callback only adds stamina, so the player presses Next again afterwards.
            bool isAvailableRewardedVideo = Common.Util.isStaminaRewardVideoAvailable();

            // Show empty dialog.
            mDialogMgr.SetActive(true);
            mDialogMgrScript_.setupNoStamina(
                ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText("map_dlg_no_stamina") ,
                isAvailableRewardedVideo , onRewardedGetStamina_
            );
            StopTime_(true);
            // Records the current result screen as mPreGameState_, which UpdateCantPlayNextLevel_
            // returns to.
            SetGameState_(GameState.CantPlayNext);
            return;
        }

        // Transit next scene.
        playNextLevel_();
        SoundMgr.Instance.playSE(Common.Const.SE.DialogClick);
    }

    /// <summary>
    /// This has three outcomes: the stamina-empty dialog, the optional power-up video dialog, or an
    /// immediate retry.
    /// </summary>
    public void onClickRetryButton()
    {
        // Reset hidden flag.
        Common.Static.GivenReward = Common.Const.Reward.None;

        // Check if has free rewared.
        if (SaveDataMgr.Instance.isStaminaEmpty()) {
            bool isAvailableRewardedVideo = Common.Util.isStaminaRewardVideoAvailable();
            
            // Show empty dialog.
            mDialogMgr.SetActive(true);
            mDialogMgrScript_.setupNoStamina(
                ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText("map_dlg_no_stamina") ,
                isAvailableRewardedVideo , onRewardedGetStamina_
            );
            StopTime_(true);
            SetGameState_(GameState.CantRetry);
            return;
        }

        // Availability is checked per level number.
        bool isPowerUpRewardAvaialble = Common.Util.isPowerUpRewardVideoAvailable(Common.Static.SelectedLevelNo);

        // Show video for power up.
        if (isPowerUpRewardAvaialble) {
            mDialogMgr.SetActive(true);
            mDialogMgrScript_.setupRetry(
                ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText("game_dlg_video") ,
                onRewardedPowerUp_ );
            StopTime_(true);
            SetGameState_(GameState.BeforePowerUpVideo);
        } else {
            // Transit next scene.
            retryLevel_();
            SoundMgr.Instance.playSE(Common.Const.SE.DialogClick);
        }
    }

    /// <summary>
    /// Called by the rewarded video. The state stays CantRetry or CantPlayNext, so closing the
    /// follow-up dialog returns to the result screen. GivenReward is reset to None by the next
    /// Retry or Next click.
    /// </summary>
    private void onRewardedGetStamina_()
    {
        Common.Static.GivenReward = Common.Const.Reward.GetStamina;

        // Give stamina.
        SaveDataMgr.Instance.incStamina();
        SaveDataMgr.Instance.updateNextStaminaRewardTime();

        // Make power up reward available.
        SaveDataMgr.Instance.forceSetPowerUpRewardAvailable();

        // Save data.
        SaveDataMgr.Instance.save();

        // Show after dialog.
        mDialogMgr.SetActive(true);
        mDialogMgrScript_.setupNoStamina(
            ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText("map_dlg_get_stamina") ,
            false , null );
    }

    /// <summary>
    /// Called by the rewarded video. The reward text key is picked by the reward's enum value.
    /// Switching to AfterPowerUpVideo makes any button retry, and time stays stopped until
    /// retryLevel_ restores it.
    /// </summary>
    private void onRewardedPowerUp_()
    {
        // Choose reward of power up.
        Common.Static.GivenReward = Common.Util.choosePowerUpReward();

        // Update next reward time.
        SaveDataMgr.Instance.updateNextPowerUpRewardTime();

        // Save data.
        SaveDataMgr.Instance.save();

        // Show after dialog.
        mDialogMgr.SetActive(true);
        mDialogMgrScript_.setupAlt1(
            ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText(Common.Const.cRewardTextKey[(int)Common.Static.GivenReward]) ,
            ELDETEC.Singleton<ELDETEC.TranslateManager>.Instance.GetText("cmn_ok")
            );
        SetGameState_(GameState.AfterPowerUpVideo);
    }

    /// <summary>
    /// Spends one stamina and saves before restoring the time scale, then reloads the Game scene
    /// 0.3s later. Common.Static.GivenReward is left as it is, so a power-up reward carries into
    /// the reloaded level.
    /// </summary>
    private void retryLevel_()
    {
        if (mIsTransitScene_) {
            return;
        }
        mIsTransitScene_ = true;

        // Consume stamina.
        SaveDataMgr.Instance.decStamina();

        // Save game datas.
        SaveDataMgr.Instance.save();

        // Restore time scale.
        Time.timeScale = Common.Const.cTimeScale_Default;

        // Transit.
        StartCoroutine(delayMethod_( 0.3f, () =>  { SceneMgr.Instance.transitScene("Game", false, true); } ));
    }

    /// <summary>
    /// Incrementing SelectedLevelNo before the reload makes the next Game scene's Start build the
    /// next level and label. GivenReward is cleared so no reward carries over.
    /// </summary>
    private void playNextLevel_()
    {
        if (mIsTransitScene_) {
            return;
        }
        mIsTransitScene_ = true;
        
        // Consume stamina.
        SaveDataMgr.Instance.decStamina();

        // Save game datas.
        SaveDataMgr.Instance.save();

        // Set next level.
        ++Common.Static.SelectedLevelNo;
        Common.Static.GivenReward = Common.Const.Reward.None;

        // Restore time scale.
        Time.timeScale = Common.Const.cTimeScale_Default;

        // Transit.
        StartCoroutine(delayMethod_( 0.3f, () =>  { SceneMgr.Instance.transitScene("Game", false, true); } ));
    }
}
