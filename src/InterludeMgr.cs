/*
 * Plays a fixed, timed cutscene: Sorao runs in, stops beside one companion chosen by the world
 * index, trades balloons with it, then runs off while the screen fades to black, and the scene is
 * left. Update advances one clock, mCurTime_, through updateSequence_, which picks the handler for
 * the current time window in StateTime_. Each handler fires one-shot events through
 * isTimeJustPassed_ and also drives per-frame animation. Scale decay, jump motion and Akappachi's
 * bobbing run every frame after the sequence. SetWorldIndex must be called before Start, which
 * looks up every scene object by name and starts the run sound.
 */
using UnityEngine;

public class InterludeMgr : MonoBehaviour
{
  /// <summary>
  /// Sizes of the SoraoRuns and SoraoWaits frame arrays. Start finds frames named SoraoRun_00 to
  /// SoraoRun_05 and SoraoWait_00 to SoraoWait_01.
  /// </summary>
  private static readonly int cSoraoRunNum  = 6;
  private static readonly int cSoraoWaitNum = 2;
  /// <summary>
  /// Each value indexes StateTime_, whose entry is the time that state starts; Max only supplies
  /// the upper bound of End.
  /// </summary>
  private enum State
  {
    SoraoComeIn,
    SoraoStop,
    FellowAttention,
    Talk,
    SoraoGoOut,
    End,
    Max,
  }

  /// <summary>
  /// Order matters, because the world index is cast straight to Fellow. Each name is also the scene
  /// object name that Start looks up.
  /// </summary>
  public enum Fellow
  {
    Noppo,
    Mame,
    Akappachi,
    Umeko,
    Tono,

    Max,
  }

  /// <summary>
  /// Each name must match a child of a balloon object, since showBalloon finds children by these
  /// names.
  /// </summary>
  private enum BalloonIcon
  {
    Himari,
    Exclamation,
    Question,
    Onpu,

    Max,
  }


  /// <summary>
  /// Set by a press in this scene, so only a release that follows it skips; a release with no press
  /// before it here does nothing.
  /// </summary>
  private bool mIsTouched_;
  private GameObject SoraoRoot;
  private GameObject[] SoraoRuns = new GameObject[cSoraoRunNum];
  private GameObject[] SoraoWaits = new GameObject[cSoraoWaitNum];
  private GameObject SoraoBalloon;
  /// <summary>
  /// Sorao's x scale read at Start; updateCharScale shrinks Sorao back to it after setSoraoScale_
  /// enlarges him.
  /// </summary>
  private float mSoraoBaseScale_;
  private GameObject FellowRoot;
  private GameObject FellowFlipRoot;
  private GameObject FellowBalloon;
  /// <summary>
  /// Base x scale of FellowRoot's parent, which is the object that gets scaled for the companion.
  /// </summary>
  private float mFellowBaseScale_;
  /// <summary>
  /// Rest Y of the companion's Body; jumps land on it and Akappachi bobs around it.
  /// </summary>
  private float mFellowBaseY_;
  /// <summary>
  /// Vertical step per frame of the current jump; zero means no jump is running.
  /// </summary>
  private float mFellowVelY_;
  private AudioSource mAudioSourceSoraoRun_;

  private float mCurTime_;
  /// <summary>
  /// Clock value from the previous frame; with mCurTime_ it forms the interval (mPreTime_,
  /// mCurTime_] that isTimeJustPassed_ tests.
  /// </summary>
  private float mPreTime_;
  /// <summary>
  /// Start times in seconds per State: come-in 0 to 1.1, stop to 1.5, attention to 2.5, talk to 10,
  /// go-out to 14, end from 14, with 9999 only bounding End. An event checked by a handler fires
  /// only if its time lies inside that handler's window, because only the current window's handler
  /// runs.
  /// </summary>
  private float[] StateTime_ = new float[] { 0.0f, 1.1f, 1.5f, 2.5f, 10.0f, 14.0f, 9999.0f };
  private State mState_;

  private Fellow mFellow_;

  private static int mWorldIndex_;
  /// <summary>
  /// Static so the caller can set it before the scene loads. The index is clamped to the
  /// companions, first to last.
  /// </summary>
  public static void SetWorldIndex(int worldIndex)
  {
    // Clamps to 0 through 4, e.g. 7 becomes 4 (Tono) and -1 becomes 0 (Noppo).
    mWorldIndex_ = Mathf.Clamp(worldIndex, 0, (int)Fellow.Max - 1);
  }

  // Use this for initialization
  void Start()
  {
    // The cast is in range because SetWorldIndex clamps; if it was never called, the static
    // default 0 gives Noppo.
    mFellow_ = (Fellow)mWorldIndex_;

    mIsTouched_ = false;

    for (int i = 0; i < (int)Fellow.Max; ++i)
    {
      // Only the background matching the world index stays active. All five, Bg00 to Bg04, must
      // exist in the scene, because SetActive is called on every result.
      GameObject.Find("Bg0" + i).SetActive(i == mWorldIndex_);
    }

    // Sorao.
    SoraoRoot = GameObject.Find("Sorao");
    for (int i = 0; i < cSoraoRunNum; ++i)
    {
      SoraoRuns[i] = GameObject.Find("SoraoRun_0" + i);
    }
    for (int i = 0; i < cSoraoWaitNum; ++i)
    {
      SoraoWaits[i] = GameObject.Find("SoraoWait_0" + i);
    }
    SoraoBalloon = SoraoRoot.transform.Find("InterludeBalloon").gameObject;
    SoraoBalloon.SetActive(false);
    mSoraoBaseScale_ = SoraoRoot.transform.localScale.x;

    // Fellow.
    for (int i = 0; i < (int)Fellow.Max; ++i)
    {
      Fellow fellow = (Fellow)i;
      // Companions other than the chosen one may be absent, hence the null check. The chosen one
      // must exist, because the lines after the loop dereference FellowRoot.
      GameObject fellowObj = GameObject.Find(fellow.ToString());

      if (fellow == mFellow_)
      {
        FellowRoot = fellowObj;
      }
      else if (fellowObj != null)
      {
        fellowObj.SetActive(false);
      }
    }
    // Picks the transform that fellowFlipX_ mirrors: Mame's whole Body, or the Head for the other
    // four.
    if (mFellow_ == Fellow.Noppo)
    {
      FellowFlipRoot = FellowRoot.transform.Find("Body").Find("Head").gameObject;
    }
    else if (mFellow_ == Fellow.Mame)
    {
      FellowFlipRoot = FellowRoot.transform.Find("Body").gameObject;
    }
    else if (
      mFellow_ == Fellow.Akappachi ||
      mFellow_ == Fellow.Umeko ||
      mFellow_ == Fellow.Tono)
    {
      FellowFlipRoot = FellowRoot.transform.Find("Body").Find("Head").gameObject;
    }
    // The companion starts mirrored and is turned back when it notices Sorao at 1.5 s.
    fellowFlipX_(true);
    FellowRoot.transform.Find("Attention_00").gameObject.SetActive(false);
    FellowBalloon = FellowRoot.transform.Find("InterludeBalloon").gameObject;
    FellowBalloon.SetActive(false);
    mFellowBaseScale_ = FellowRoot.transform.parent.localScale.x;
    mFellowBaseY_ = FellowRoot.transform.Find("Body").localPosition.y;
    mFellowVelY_ = 0.0f;

    // Time.
    mCurTime_ = 0.0f;
    mPreTime_ = 0.0f;

    // Must follow the Sorao lookups, because init_ hides the wait frames.
    init_();

    SoundMgr.Instance.playBgm(Common.Const.BGM.Prologue);
  }

  // Update is called once per frame
  void Update()
  {
    // Skipping is allowed unless the scene was entered from Map, and debug builds always allow it.
    // The sequence below runs either way.
    bool isFromMap = (SceneMgr.Instance.isExistPrevScene() && (SceneMgr.Instance.getPrevSceneName() == "Map"));

    if (!isFromMap || Debug.isDebugBuild)
    {

      if (!mIsTouched_)
      {
        if (Input.GetMouseButtonDown(0))
        {
          mIsTouched_ = true;
        }
      }
      else
      {
        // A release after a press in this scene leaves early; otherwise updateEnd_ leaves at 14 s.
        if (Input.GetMouseButtonUp(0))
        {
          transitScene_();
        }
      }

      if (Input.GetKeyDown(KeyCode.Escape))
      {
        transitScene_();
      }

    }

    // updateSequence_ must run first, because it advances the clock that the later calls and
    // isTimeJustPassed_ read.
    updateSequence_();
    updateSoraoScale_();
    updateFellowScale_();
    updateFellowJump_();

    // Akappachi.
    if (mFellow_ == Fellow.Akappachi)
    {
      const float cAmplitude = 0.1f;
      const float cPeriod = 2.0f;

      // Bobs ±0.1 with a 2 s period; e.g. at t = 0.5 s, sin(π/2) = 1, so Body sits 0.1 above base.
      // It overwrites Body's y every frame, which never clashes with a jump because fellowJump_ is
      // never called for Akappachi.
      float yOffset = cAmplitude * Mathf.Sin(Mathf.PI * 2.0f * mCurTime_ / cPeriod);

      Vector3 p = FellowRoot.transform.Find("Body").localPosition;
      p.y = mFellowBaseY_ + yOffset;
      FellowRoot.transform.Find("Body").localPosition = p;
    }
  }

  private void transitScene_()
  {
    // With no previous scene the game goes to Setting; otherwise it returns to the previous scene
    // without an interstitial and with the BGM stopped. All sound effects are stopped in both
    // cases.
    if (!SceneMgr.Instance.isExistPrevScene())
    {
      SceneMgr.Instance.transitScene("Setting", false, true);
    }
    else
    {
      SceneMgr.Instance.transitToPrevScene(
        isShowInterstitial : false,
        isStopBgm : true
      );
    }
    SoundMgr.Instance.stopSEAll();
  }

  private bool isTimeJustPassed_(float time)
  {
    // True only on the one frame whose interval (previous, current] contains time, so each event
    // fires once. E.g. with frames at 1.08 and 1.12, time 1.1 fires on the second frame.
    return ((mPreTime_ < time) && (mCurTime_ >= time));
  }

  private void showBalloon(GameObject balloon, BalloonIcon icon)
  {
    balloon.SetActive(true);
    for (int i = 0; i < (int)BalloonIcon.Max; ++i)
    {
      // Activates only the child named after icon and hides the other three.
      balloon.transform.Find(((BalloonIcon)i).ToString()).gameObject.SetActive(i == (int)icon);
    }
  }

  private void hideBalloon(GameObject balloon)
  {
    balloon.SetActive(false);
  }

  private void updateSequence_()
  {
    // Update time.
    mPreTime_ = mCurTime_;
    // The old time is saved before deltaTime is added, so isTimeJustPassed_ sees this frame's
    // interval.
    mCurTime_ += Time.deltaTime;

    // Update Sequence.
    if (mCurTime_ < StateTime_[(int)State.SoraoStop])
    {
      // Runs the handler whose window contains the current time; after 9999 s nothing runs.
      updateSoraoComeIn_();
    }
    else if (mCurTime_ < StateTime_[(int)State.FellowAttention])
    {
      updateSoraoStop_();
    }
    else if (mCurTime_ < StateTime_[(int)State.Talk])
    {
      updateFellowAttention_();
    }
    else if (mCurTime_ < StateTime_[(int)State.SoraoGoOut])
    {
      updateTalk_();
    }
    else if (mCurTime_ < StateTime_[(int)State.End])
    {
      updateSoraoGoOut_();
    }
    else if (mCurTime_ < StateTime_[(int)State.Max])
    {
      updateEnd_();
    }
  }

  private void updateSoraoComeIn_()
  {
    updateSoraoRunPos_();
    // Run frames are timed from 0 here and from 10 s during go-out.
    updateSoraoRunAnim_(StateTime_[(int)State.SoraoComeIn]);
  }

  private void updateSoraoStop_()
  {
    // First frame of the stop window: hides every run frame and stops the run sound that init_
    // started.
    if (isTimeJustPassed_(StateTime_[(int)State.SoraoStop]))
    {
      for (int i = 0; i < cSoraoRunNum; ++i)
      {
        SoraoRuns[i].SetActive(false);
      }
      mAudioSourceSoraoRun_.Stop();
    }

    // Wait frames are timed from 1.1 s in every handler up to talk, so the two-frame loop carries
    // on unbroken across state changes.
    updateSoraoWaitAnim_(StateTime_[(int)State.SoraoStop]);
  }

  private void updateFellowAttention_()
  {
    if (isTimeJustPassed_(StateTime_[(int)State.FellowAttention]))
    {
      // The companion turns and shows its attention mark for 0.5 s, from 1.5 to 2.0 s.
      fellowFlipX_(false);
      FellowRoot.transform.Find("Attention_00").gameObject.SetActive(true);
    }
    if (isTimeJustPassed_(StateTime_[(int)State.FellowAttention] + 0.5f))
    {
      FellowRoot.transform.Find("Attention_00").gameObject.SetActive(false);
    }

    updateSoraoWaitAnim_(StateTime_[(int)State.SoraoStop]);
  }

  private void updateTalk_()
  {
    // Talk timeline from 2.5 s: companion Question balloon 0 to 0.5, Sorao Himari 1.5 to 2.0,
    // companion surprised 2.5 to 3.0, companion suggestion 4.0 to 5.5, Sorao Onpu with a scale pop
    // 6.5 to 7.0. All of these end before 10 s.
    if (isTimeJustPassed_(StateTime_[(int)State.Talk]))
    {
      showBalloon(FellowBalloon, BalloonIcon.Question);
    }
    if (isTimeJustPassed_(StateTime_[(int)State.Talk] + 0.5f))
    {
      hideBalloon(FellowBalloon);
    }

    if (isTimeJustPassed_(StateTime_[(int)State.Talk] + 1.5f))
    {
      showBalloon(SoraoBalloon, BalloonIcon.Himari);
    }
    if (isTimeJustPassed_(StateTime_[(int)State.Talk] + 2.0f))
    {
      hideBalloon(SoraoBalloon);
    }

    if (isTimeJustPassed_(StateTime_[(int)State.Talk] + 2.5f))
    {
      fellowSurprised_();
    }
    if (isTimeJustPassed_(StateTime_[(int)State.Talk] + 3.0f))
    {
      hideBalloon(FellowBalloon);
    }

    // During the suggestion the companion is mirrored again. Its arm (Mame: tail) goes down and up
    // every 0.2 s from 4.2 to 5.2, and it turns back at 5.5.
    if (isTimeJustPassed_(StateTime_[(int)State.Talk] + 4.0f))
    {
      fellowFlipX_(true);
      fellowSuggest_();
    }
    if (
      isTimeJustPassed_(StateTime_[(int)State.Talk] + 4.2f) ||
      isTimeJustPassed_(StateTime_[(int)State.Talk] + 4.6f) ||
      isTimeJustPassed_(StateTime_[(int)State.Talk] + 5.0f)
    )
    {
      fellowSuggestArmDown_();
    }
    if (
      isTimeJustPassed_(StateTime_[(int)State.Talk] + 4.4f) ||
      isTimeJustPassed_(StateTime_[(int)State.Talk] + 4.8f) ||
      isTimeJustPassed_(StateTime_[(int)State.Talk] + 5.2f)
    )
    {
      fellowSuggestArmUp_();
    }
    if (isTimeJustPassed_(StateTime_[(int)State.Talk] + 5.5f))
    {
      fellowFlipX_(false);
      hideBalloon(FellowBalloon);
    }

    if (isTimeJustPassed_(StateTime_[(int)State.Talk] + 6.5f))
    {
      showBalloon(SoraoBalloon, BalloonIcon.Onpu);
      // Pops Sorao to 1.1 times base; updateSoraoScale_ shrinks him back over the next frames.
      setSoraoScale_(1.1f);
    }
    if (isTimeJustPassed_(StateTime_[(int)State.Talk] + 7.0f))
    {
      hideBalloon(SoraoBalloon);
    }

    updateSoraoWaitAnim_(StateTime_[(int)State.SoraoStop]);
  }

  private void updateSoraoGoOut_()
  {
    // Time: [ 10, 14 ]
    if (isTimeJustPassed_(StateTime_[(int)State.SoraoGoOut]))
    {
      // Go-out start: hides the wait frames and starts a new run sound, whose volume the fade
      // below lowers.
      for (int i = 0; i < cSoraoWaitNum; ++i)
      {
        SoraoWaits[i].SetActive(false);
      }
      mAudioSourceSoraoRun_ = SoundMgr.Instance.playSE(Common.Const.SE.PlayerRun, 1.0f);
    }

    // Comparing sides before and after this frame's move finds the frame where Sorao passes the
    // companion, which then turns to follow him. It fires once, because Sorao only moves right.
    bool isFlipped0 = (SoraoRoot.transform.localPosition.x < FellowRoot.transform.localPosition.x);

    updateSoraoRunPos_();
    updateSoraoRunAnim_(StateTime_[(int)State.SoraoGoOut]);

    bool isFlipped1 = (SoraoRoot.transform.localPosition.x < FellowRoot.transform.localPosition.x);

    if (isFlipped0 && !isFlipped1)
    {
      fellowFlipX_(true);
    }

    // Mame.
    if (mFellow_ == Fellow.Mame)
    {
      // Mame jumps four times at 0.5 s steps, from 11.0 to 12.5 s. The others wave instead: arm
      // down on whole and half seconds and up on the quarters between, from 11.0 to 13.75 s.
      if (
        isTimeJustPassed_(StateTime_[(int)State.SoraoGoOut] + 1.0f) ||
        isTimeJustPassed_(StateTime_[(int)State.SoraoGoOut] + 1.5f) ||
        isTimeJustPassed_(StateTime_[(int)State.SoraoGoOut] + 2.0f) ||
        isTimeJustPassed_(StateTime_[(int)State.SoraoGoOut] + 2.5f)
      )
      {
        fellowJump_(0.7f);
      }
    }  // Mame.

    // Others.
    if (mFellow_ != Fellow.Mame)
    {
      if (
        isTimeJustPassed_(StateTime_[(int)State.SoraoGoOut] + 1.0f) ||
        isTimeJustPassed_(StateTime_[(int)State.SoraoGoOut] + 1.5f) ||
        isTimeJustPassed_(StateTime_[(int)State.SoraoGoOut] + 2.0f) ||
        isTimeJustPassed_(StateTime_[(int)State.SoraoGoOut] + 2.5f) ||
        isTimeJustPassed_(StateTime_[(int)State.SoraoGoOut] + 3.0f) ||
        isTimeJustPassed_(StateTime_[(int)State.SoraoGoOut] + 3.5f)
      )
      {
        fellowSuggestArmDown_();
      }
      else if (
        isTimeJustPassed_(StateTime_[(int)State.SoraoGoOut] + 1.25f) ||
        isTimeJustPassed_(StateTime_[(int)State.SoraoGoOut] + 1.75f) ||
        isTimeJustPassed_(StateTime_[(int)State.SoraoGoOut] + 2.25f) ||
        isTimeJustPassed_(StateTime_[(int)State.SoraoGoOut] + 2.75f) ||
        isTimeJustPassed_(StateTime_[(int)State.SoraoGoOut] + 3.25f) ||
        isTimeJustPassed_(StateTime_[(int)State.SoraoGoOut] + 3.75f)
      )
      {
        fellowSuggestArmUp_();
      }
    }  // Others.

    // Update fade alpha.
    {
      // No fade for the first 2 s of go-out; then alpha rises linearly over 1 s. E.g. at 12.25 s
      // alpha is 0.25 and the run volume 0.75; from 13 s the screen is fully black and the run
      // sound silent.
      float timeInState = mCurTime_ - StateTime_[(int)State.SoraoGoOut];
      const float cFadeTime = 2.0f;
      if (timeInState >= cFadeTime)
      {
        float alpha = Mathf.Clamp01(timeInState - cFadeTime);
        GameObject.Find("Fade").GetComponent<SpriteRenderer>().color = new Color(0.0f, 0.0f, 0.0f, alpha);
        mAudioSourceSoraoRun_.volume = 1.0f - alpha;
      }
    }
  }

  private void updateEnd_()
  {
    // Time: [ 14, ]
    if (isTimeJustPassed_(StateTime_[(int)State.End]))
    {
      // Leaves once at 14 s and stops the run sound as well.
      transitScene_();
      mAudioSourceSoraoRun_.Stop();
    }
  }

  private void init_()
  {
    for (int i = 0; i < cSoraoWaitNum; ++i)
    {
      SoraoWaits[i].SetActive(false);
    }

    // Run sound for the come-in; updateSoraoStop_ stops it at 1.1 s.
    mAudioSourceSoraoRun_ = SoundMgr.Instance.playSE(Common.Const.SE.PlayerRun, 1.0f);
  }

  private void updateCharScale(GameObject character, float baseScale)
  {
    // Shrinks a character toward baseScale by 3 % per frame, only while above it, and snaps to
    // base when it would undershoot. E.g. base 1.0 after a 1.1 pop: 1.067, 1.035, 1.004, then
    // 0.974 snaps to 1.0. The decay is per frame, not per second.
    Vector2 p = character.transform.localScale;
    if (p.x > baseScale)
    {
      const float cRatio = 0.97f;
      p.x *= cRatio;
      p.y *= cRatio;

      if (p.x < baseScale)
      {
        p.x = baseScale;
        p.y = baseScale;
      }
      character.transform.localScale = p;
    }
  }
  private void updateSoraoScale_()
  {
    updateCharScale(SoraoRoot, mSoraoBaseScale_);
  }
  private void updateFellowScale_()
  {
    updateCharScale(FellowRoot.transform.parent.gameObject, mFellowBaseScale_);
    if (mFellow_ == Fellow.Mame)
    {
      // Mame's nose, enlarged to 1.4 when surprised, shrinks back to 1.0 the same way.
      updateCharScale(FellowRoot.transform.Find("Body").Find("Nose").gameObject, 1.0f);
    }
  }
  private void setCharScale_(GameObject character, float scale)
  {
    // Sets x and y to the given absolute scale, so any mirroring on x is lost.
    Vector2 p = character.transform.localScale;
    p.x = scale;
    p.y = scale;
    character.transform.localScale = p;
  }
  private void setSoraoScale_(float scaleRatio)
  {
    setCharScale_(SoraoRoot, mSoraoBaseScale_ * scaleRatio);
  }
  private void setFellowScale_(float scaleRatio)
  {
    setCharScale_(FellowRoot.transform.parent.gameObject, mFellowBaseScale_ * scaleRatio);
  }

  private void updateSoraoRunPos_()
  {
    // Moves right at 12 units per second in world space, about 13.2 units over the 1.1 s come-in.
    const float cVel = 12.0f;
    Vector2 p = SoraoRoot.transform.position;
    p.x += cVel * Time.deltaTime;
    SoraoRoot.transform.position = p;
  }
  private void updateSoraoRunAnim_(float baseTime)
  {
    const float cIntervalTime = 0.07f;
    float time = mCurTime_ - baseTime;
    // Each of the six frames shows for 0.07 s, a cycle of 0.42 s. E.g. 0.3 s in gives 0.3 / 0.07 =
    // 4.28, so frame 4.
    int curIndex = (int)(time / cIntervalTime) % cSoraoRunNum;

    for (int i = 0; i < cSoraoRunNum; ++i)
    {
      SoraoRuns[i].SetActive(i == curIndex);
    }
  }

  private void updateSoraoWaitAnim_(float baseTime)
  {
    const float cIntervalTime = 0.5f;
    float time = mCurTime_ - baseTime;
    // Two frames that alternate every 0.5 s. E.g. 1.3 s after baseTime gives 2.6, so index 0.
    int curIndex = (int)(time / cIntervalTime) % cSoraoWaitNum;

    for (int i = 0; i < cSoraoWaitNum; ++i)
    {
      SoraoWaits[i].SetActive(i == curIndex);
    }
  }

  private void fellowFlipX_(bool isFlip)
  {
    Vector2 scale = FellowFlipRoot.transform.localScale;
    // Sets x to exactly ±1, so the flip root must have unit x scale or its size changes.
    scale.x = isFlip ? -1.0f : 1.0f;
    FellowFlipRoot.transform.localScale = scale;
  }

  private void fellowJump_(float velY)
  {
    // Velocity is in units per frame; updateFellowJump_ applies it.
    mFellowVelY_ = velY;
  }
  private void updateFellowJump_()
  {
    // Gravity of 0.15 per frame is subtracted before moving. From 0.7 the steps are 0.55, 0.40,
    // 0.25 and 0.10, a peak 1.30 above base, then -0.05 down to -0.65, when Body is snapped to
    // base and the jump ends after nine frames.
    if (mFellowVelY_ != 0.0f)
    {
      const float cAcc = 0.15f;
      mFellowVelY_ -= cAcc;

      Vector2 p = FellowRoot.transform.Find("Body").localPosition;
      p.y += mFellowVelY_;
      if (p.y <= mFellowBaseY_)
      {
        p.y = mFellowBaseY_;
        mFellowVelY_ = 0.0f;
      }
      FellowRoot.transform.Find("Body").localPosition = p;
    }
  }

  private void fellowSurprised_()
  {
    // Surprise: every companion gets the exclamation balloon and a 1.1 scale pop, and every one
    // but Mame and Akappachi jumps. Noppo and Umeko raise their arms ±60° and Tono ±30°; Mame's
    // nose grows and its tail lifts. Angles are set in world space through eulerAngles.
    showBalloon(FellowBalloon, BalloonIcon.Exclamation);
    setFellowScale_(1.1f);

    if (mFellow_ != Fellow.Mame && mFellow_ != Fellow.Akappachi)
    {
      fellowJump_(0.7f);
    }

    if (mFellow_ == Fellow.Noppo ||
        mFellow_ == Fellow.Umeko)
    {
      FellowRoot.transform.Find("Body").Find("ArmR").eulerAngles = new Vector3(0.0f, 0.0f, -60.0f);
      FellowRoot.transform.Find("Body").Find("ArmL").eulerAngles = new Vector3(0.0f, 0.0f,  60.0f);
    }
    else if (mFellow_ == Fellow.Mame)
    {
      FellowRoot.transform.Find("Body").Find("Nose").localScale = new Vector3(1.4f, 1.4f, 0.0f);
      FellowRoot.transform.Find("Body").Find("Tail").eulerAngles = new Vector3(0.0f, 0.0f, 60.0f);
    }
    else if (mFellow_ == Fellow.Tono)
    {
      FellowRoot.transform.Find("Body").Find("ArmR").eulerAngles = new Vector3(0.0f, 0.0f, -30.0f);
      FellowRoot.transform.Find("Body").Find("ArmL").eulerAngles = new Vector3(0.0f, 0.0f,  30.0f);
    }
  }

  private void fellowSuggest_()
  {
    // Only Noppo, Umeko and Tono get an arm pose here; Mame and Akappachi just show the balloon.
    showBalloon(FellowBalloon, BalloonIcon.Himari);

    if (mFellow_ == Fellow.Noppo ||
        mFellow_ == Fellow.Umeko)
    {
      FellowRoot.transform.Find("Body").Find("ArmR").eulerAngles = new Vector3(0.0f, 0.0f, 15.0f);
      FellowRoot.transform.Find("Body").Find("ArmL").eulerAngles = new Vector3(0.0f, 0.0f, 30.0f);
    }
    else if (mFellow_ == Fellow.Tono)
    {
      FellowRoot.transform.Find("Body").Find("ArmR").eulerAngles = new Vector3(0.0f, 0.0f, 10.0f);
      FellowRoot.transform.Find("Body").Find("ArmL").eulerAngles = new Vector3(0.0f, 0.0f,  0.0f);
    }
  }

  private void fellowSuggestArmDown_()
  {
    // Paired with fellowSuggestArmUp_ for a wave: ArmL toggles between 0° and 30° for Noppo,
    // Akappachi and Umeko, and between 20° and -10° for Tono. Mame's tail toggles between 0° and
    // -60°.
    if (mFellow_ == Fellow.Noppo ||
        mFellow_ == Fellow.Akappachi ||
        mFellow_ == Fellow.Umeko)
    {
      FellowRoot.transform.Find("Body").Find("ArmL").eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
    }
    else if (mFellow_ == Fellow.Mame)
    {
      FellowRoot.transform.Find("Body").Find("Tail").eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
    }
    else if (mFellow_ == Fellow.Tono)
    {
      FellowRoot.transform.Find("Body").Find("ArmL").eulerAngles = new Vector3(0.0f, 0.0f, 20.0f);
    }
  }

  private void fellowSuggestArmUp_()
  {
    if (mFellow_ == Fellow.Noppo ||
        mFellow_ == Fellow.Akappachi ||
        mFellow_ == Fellow.Umeko)
    {
      FellowRoot.transform.Find("Body").Find("ArmL").eulerAngles = new Vector3(0.0f, 0.0f, 30.0f);
    }
    else if (mFellow_ == Fellow.Mame)
    {
      FellowRoot.transform.Find("Body").Find("Tail").eulerAngles = new Vector3(0.0f, 0.0f, -60.0f);
    }
    else if (mFellow_ == Fellow.Tono)
    {
      FellowRoot.transform.Find("Body").Find("ArmL").eulerAngles = new Vector3(0.0f, 0.0f, -10.0f);
    }
  }
}
