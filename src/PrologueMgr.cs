/*
 * Plays a timed prologue cutscene by advancing a clock each frame and picking the active phase
 * from the StateTime_ boundaries. Start looks up scene objects by numbered names, then init_ sets
 * what starts visible and builds the pseudo-3D forest, character and cloud sprites. Each Update
 * runs updateSequence_. Its phase methods fire one-off events through isTimeJustPassed_ on the
 * frame the clock crosses a mark, and drive continuous motion from the current time. During the
 * fall, a descending camera height rescales the pseudo-3D sprites by distance. At the End mark the
 * scene moves on. Players who have already seen it, and debug builds, can skip with a tap release
 * or Escape.
 */
using UnityEngine;
using Common;

public class PrologueMgr : MonoBehaviour {
    static readonly int cBgNum = 6;
    /// <summary>
    /// Filled in Start by names such as BG_00 to BG_05. The "_0" + index naming only works for
    /// single-digit indices.
    /// </summary>
    GameObject[] BGs = new GameObject[cBgNum];

    static readonly int cCloudsNum = 2;
    GameObject[] Clouds = new GameObject[cCloudsNum];

    static readonly int cArrowsNum = 8;
    GameObject[] Arrows = new GameObject[cArrowsNum];
    GameObject ArrowsRoot;

    static readonly int cOnigiriNum = 3;
    GameObject[] Onigiris = new GameObject[cOnigiriNum];
    GameObject OnigiriRoot;

    static readonly int cSoraoRunNum = 6;
    GameObject[] SoraoRuns = new GameObject[cSoraoRunNum];
    GameObject SoraoRunRoot;



    /// <summary>
    /// Indexes StateTime_. updateSequence_ tests phases in this order, so each value's start time
    /// must not be earlier than the one before it. Max is the end sentinel.
    /// </summary>
    enum State
    {
        Fly,
        Arrows,
        Zoom,
        Alone,
        Black,
        Fall,
        WhiteOut,
        White,
        WhiteIn,
        Chase,
        End,

        Max,
    }
    /// <summary>
    /// Start time in seconds of each State, one entry per enum value including Max. For example,
    /// Fall runs from 13.5 s to 20 s, so the fall lasts 6.5 s.
    /// </summary>
    float[] StateTime_ = new float[]
    {
        0f,
        5f,
        9f,
        10f,
        13f,

        13.5f,
        20f,
        20.5f,
        21.5f,
        22f,
        25f,

        9999f,
    };

    private float mCurTime_ = 0f;
    /// <summary>
    /// Clock value from the previous frame. Together with mCurTime_ it gives the window that
    /// isTimeJustPassed_ tests.
    /// </summary>
    private float mPreTime_ = 0f;
    private State mState_ = State.Fly;


    static readonly float cUnitDistance_ = 10f;
    static readonly float cDefaultHimariH_ = 1000f;
    /// <summary>
    /// 1000 + 10/4 = 1002.5. The falling character starts 2.5 units below the camera, a zoom of
    /// 10/2.5 = 4.
    /// </summary>
    static readonly float cDefaultCameraH_ = cDefaultHimariH_ + (cUnitDistance_ / 4);

    /// <summary>
    /// Lowered only during the Fall phase. Every pseudo-3D sprite is scaled against it.
    /// </summary>
    float mCameraH_ = cDefaultCameraH_;
    /// <summary>
    /// The forest starts 102.5 units below the camera, which gives a zoom of about 0.098.
    /// </summary>
    static readonly float cForestH_ = 900f;
    static readonly float cFallVel_ = 20f;

    static readonly int cObj3dHimariNum = 2;
    /// <summary>
    /// A pseudo-3D point. mPos.y is height along the camera axis, while mPos.x and mPos.z become
    /// screen x and y after scaling by the zoom.
    /// </summary>
    class Obj3D
    {
        public GameObject mGameObj;
        public Vector3 mPos;
        public float mDefaultScale = 1f;

        public Obj3D()
        {
        }

        public void updateSpriteTransform(float cameraH)
        {
            // Objects at or above the camera, or more than 250 units below it (zoom ≤ 0.04), are
            // hidden; an object within that range is shown.
            float distZ = cameraH - mPos.y;
            if (distZ <= 0f)
            {
                mGameObj.SetActive(false);
                return;
            }
            // Zoom is 10 divided by the distance below the camera. A distance of 10 gives scale 1,
            // and a distance of 20 gives 0.5.
            float zoomRate = cUnitDistance_ / distZ;
            if (zoomRate <= 0.04f)
            {
                mGameObj.SetActive(false);
                return;
            }
            mGameObj.SetActive(true);
            Vector2 scale = mGameObj.transform.localScale;
            scale.x = scale.y = zoomRate * mDefaultScale;
            mGameObj.transform.localScale = scale;

            Vector2 pos = mGameObj.transform.position;
            // Position shrinks toward the world origin, which acts as the vanishing point.
            pos.x = mPos.x * zoomRate;
            pos.y = mPos.z * zoomRate;
            mGameObj.transform.position = pos;
        }

        public void updateSpriteOrderInLayer()
        {
            // Sort order is the truncated height, so higher objects (closer to the camera) draw
            // over lower ones.
            mGameObj.GetComponent<SpriteRenderer>().sortingOrder = (int)mPos.y;
        }
    }
    Obj3D mObj3dForest_;
    Obj3D[] mObj3dHimari_ = new Obj3D[cObj3dHimariNum];

    static readonly int cObj3dCloudNum = 400;
    GameObject[] mCloud3Ds_ = new GameObject[cObj3dCloudNum];
    /// <summary>
    /// Cloud prefabs set in the inspector. initPseudo3D_ cycles through them by index modulo their
    /// count, so the array must not be empty.
    /// </summary>
    public GameObject[] Cloud3D;
    Obj3D[] mObj3dClouds_ = new Obj3D[cObj3dCloudNum];

    /// <summary>
    /// A skip needs a press and then a release, so a release with no press seen first does not
    /// skip.
    /// </summary>
    bool mIsTouched_ = false;

    AudioSource mAudioSourceEnv_ = null;
    AudioSource mAudioSourceWind_ = null;
    AudioSource mAudioSourceFall_ = null;
    AudioSource mAudioSourceRun_ = null;



    // Use this for initialization
    void Start () {
		mIsTouched_ = false;

        for(int iBg = 0; iBg < cBgNum; iBg++)
        {
            BGs[iBg] = GameObject.Find("BG_0" + iBg);
        }

        for(int iClou = 0; iClou < cCloudsNum; iClou++)
        {
            Clouds[iClou] = GameObject.Find("Clouds_0" + iClou);
        }

        ArrowsRoot = GameObject.Find("Arrows");
        for (int iArr = 0; iArr < cArrowsNum; iArr++)
        {
            Arrows[iArr] = GameObject.Find("Arrow_0" + iArr);
        }

        OnigiriRoot = GameObject.Find("Onigiri");
        for (int iOnigiri = 0; iOnigiri < cOnigiriNum; iOnigiri++)
        {
            Onigiris[iOnigiri] = GameObject.Find("Onigiri_0" + iOnigiri);
        }

        SoraoRunRoot = GameObject.Find("SoraoRun");
        for (int iSr = 0; iSr < cSoraoRunNum; iSr++)
        {
            SoraoRuns[iSr] = GameObject.Find("SoraoRun_0" + iSr);
        }

        mCurTime_ = 0f;
        mPreTime_ = 0f;
        init_();
        SoundMgr.Instance.playBgm(Common.Const.BGM.Prologue);
    }

	// Update is called once per frame
	void Update () {
        // Skipping is only possible after the first viewing has been recorded, or in a debug
        // build.
        if (!SaveDataMgr.Instance.Is1stPlay || Debug.isDebugBuild) //always at editor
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
                if (Input.GetMouseButtonUp(0))
                {
                    transitScene_();
                }
            }
            bool isEscKeyDown = Input.GetKeyDown(KeyCode.Escape);
            if (isEscKeyDown)
            {
                transitScene_();
            }
        }

        // Runs even on the frame a skip starts the scene transition.
        updateSequence_();
	}


    /// <summary>
    /// Marks the first viewing done and saves before leaving. The target is Map when there is no
    /// previous scene or it was Title, otherwise the previous scene. Either way, all sound effects
    /// are stopped.
    /// </summary>
    void transitScene_() {
        if (SaveDataMgr.Instance.Is1stPlay) {
            SaveDataMgr.Instance.set1stPlayDone ();
            SaveDataMgr.Instance.save ();
        }

        if ((!SceneMgr.Instance.isExistPrevScene ()) || SceneMgr.Instance.getPrevSceneName () == "Title") {
            SceneMgr.Instance.transitScene ("Map", false, true);
        } else {
            SceneMgr.Instance.transitToPrevScene (false, true);
        }
        SoundMgr.Instance.stopSEAll ();
        return;
    }


    /// <summary>
    /// True on just one frame per mark, because the clock only moves forward. A mark the clock
    /// jumps past is still caught. Time 0 never fires, since both clocks start at 0 and the test
    /// needs mPreTime_ &lt; time. Marks are only tested by whichever phase method runs that frame.
    /// </summary>
    bool isTimeJustPassed_(float time)
    {
        if((mPreTime_ < time) && (mCurTime_ >= time))
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// Runs the first phase whose end boundary is still ahead of the clock. Past 9999 s no phase
    /// runs.
    /// </summary>
    void updateSequence_()
    {
        mPreTime_ = mCurTime_;
        mCurTime_ += Time.deltaTime;

        if(mCurTime_ < StateTime_[(int)State.Arrows])
        {
            updateFly_();
        }
        else if (mCurTime_ < StateTime_[(int)State.Zoom])
        {
            updateArrows_();
        }
        else if(mCurTime_ < StateTime_[(int)State.Alone])
        {
            updateZoom_();
        }
        else if (mCurTime_ < StateTime_[(int)State.Black])
        {
            updateAlone_();
        }
        else if(mCurTime_ < StateTime_[(int)State.Fall])
        {
            updateBlack_();
        }
        else if (mCurTime_ < StateTime_[(int)State.WhiteOut])
        {
            updateFall_();
        }
        else if(mCurTime_ < StateTime_[(int)State.White])
        {
            updateWhiteOut_();
        }
        else if (mCurTime_ < StateTime_[(int)State.WhiteIn])
        {
            updateWhite_();
        }
        else if(mCurTime_ < StateTime_[(int)State.Chase])
        {
            updateWhiteIn_();
        }
        else if (mCurTime_ < StateTime_[(int)State.End])
        {
            updateChase_();
        }
        else if(mCurTime_ < StateTime_[(int)State.Max])
        {
            updateEnd_();
        }
    }

    void updateFly_()
    {
        updateSoraoHimariWaitAnim_();
        updateOnigiriPos_();
        updateCloudsPos_();
    }

    /// <summary>
    /// The alert effect shows from 5 s to 5.5 s. Arrow i launches at 5 + 0.3·i s, so at 5.0 to 7.1
    /// s, using one of four velocity pairs picked by i % 4. Arrow 5, for example, gets (−11, 12).
    /// At 7 s the first character group is swapped for the hit version.
    /// </summary>
    void updateArrows_()
    {
        if (isTimeJustPassed_(StateTime_[(int)State.Arrows]))
        {
            ArrowsRoot.SetActive(true);
            Onigiris[0].transform.Find("Sorao_00").Find("Effect_00").gameObject.SetActive(true);
            SoundMgr.Instance.playSE(Common.Const.SE.PrologueAlert, 1f);
        }
        else if (isTimeJustPassed_(StateTime_[(int)State.Arrows] + 0.5f))
        {
            Onigiris[0].transform.Find("Sorao_00").Find("Effect_00").gameObject.SetActive(false);
        }

        float[] vx = new float[4] { -10f, -11f, -10f, -12f };
        float[] vy = new float[4] { 10f, 12f, 14f, 16f };
        for (int iArr = 0; iArr < cArrowsNum; iArr++)
        {
            if (isTimeJustPassed_(StateTime_[(int)State.Arrows] + 0.3f * iArr))
            {
                Arrows[iArr].SetActive(true);
                Arrows[iArr].GetComponent<Rigidbody2D>().velocity = new Vector2(vx[iArr % 4], vy[iArr % 4]);
            }
        }

        if (isTimeJustPassed_(StateTime_[(int)State.Arrows] + 0.4f) || isTimeJustPassed_(StateTime_[(int)State.Arrows] + 0.8f) || isTimeJustPassed_(StateTime_[(int)State.Arrows] + 1.0f) || isTimeJustPassed_(StateTime_[(int)State.Arrows] + 1.5f) || isTimeJustPassed_(StateTime_[(int)State.Arrows] + 1.8f) || isTimeJustPassed_(StateTime_[(int)State.Arrows] + 2.0f) || isTimeJustPassed_(StateTime_[(int)State.Arrows] + 2.4f) || isTimeJustPassed_(StateTime_[(int)State.Arrows] + 3.0f))
        {
            SoundMgr.Instance.playSE(Common.Const.SE.EnemKiteDagger, 1f);
        }

        if (isTimeJustPassed_(StateTime_[(int)State.Arrows] + 2f))
        {
            Onigiris[0].SetActive(false);
            Onigiris[1].SetActive(true);
            SoundMgr.Instance.playSE(Common.Const.SE.PrologueDamage, 1f);
        }

        updateSoraoHimariWaitAnim_();
        updateOnigiriPos_();
        updateCloudsPos_();
        updateArrowsAngle_();
    }

    /// <summary>
    /// From 9 s the background is swapped for a second one, and only the wait-pose flipping runs,
    /// so the bobbing and scrolling clouds pause.
    /// </summary>
    void updateZoom_()
    {
        if (isTimeJustPassed_(StateTime_[(int)State.Zoom]))
        {
            BGs[0].SetActive(false);
            BGs[1].SetActive(true);
            SoundMgr.Instance.playSE(Common.Const.SE.PrologueAlert, 1f);
        }

        updateSoraoHimariWaitAnim_();
    }

    /// <summary>
    /// At 10 s the first background returns, the arrows are hidden and the third character group is
    /// shown.
    /// </summary>
    void updateAlone_()
    {
        if (isTimeJustPassed_(StateTime_[(int)State.Alone]))
        {
            BGs[0].SetActive(true);
            BGs[1].SetActive(false);

            ArrowsRoot.SetActive(false);
            Onigiris[1].SetActive(false);
            Onigiris[2].SetActive(true);
        }

        // Himari_02 toggles every 0.35 s, shown on even steps (10, 10.7, 11.4 s) and hidden on odd
        // ones (10.35, 11.05, 11.75 s), so it ends hidden. A blink sound plays on each show.
        for (int iTimingFromJustPassed = 0; iTimingFromJustPassed < 6; ++iTimingFromJustPassed)
        {
            if (isTimeJustPassed_(StateTime_[(int)State.Alone] + 0.35f * iTimingFromJustPassed))
            {
                Onigiris[2].transform.Find("Himari_02").gameObject.SetActive((iTimingFromJustPassed % 2) == 0);
                if ((iTimingFromJustPassed % 2) == 0) {
                    SoundMgr.Instance.playSE (Const.SE.PrologueBlink, 0.8f);
                }
            }
        }

        updateSoraoHimariWaitAnim_();
        updateOnigiriPos_();
        updateCloudsPos_();
    }

    void updateBlack_()
    {
        if (isTimeJustPassed_(StateTime_[(int)State.Black]))
        {
            BGs[0].SetActive(false);
            BGs[2].SetActive(true);
            // mAudioSourceEnv_ is set in init_, which must have run before this phase.
            mAudioSourceEnv_.Stop();
        }
    }

    /// <summary>
    /// For the first 2 s the camera drops at 20 units/s. After that it drops at 10 units/s, and the
    /// fall sound starts once. The falling character always drops at 20, so the gap holds at 2.5
    /// until 2 s and then grows by 10 per second. At 3 s the gap is 12.5 and the zoom is 0.8.
    /// </summary>
    void updateFall_()
    {
        if (isTimeJustPassed_(StateTime_[(int)State.Fall]))
        {
            BGs[2].SetActive(false);
            BGs[3].SetActive(true);
            mAudioSourceWind_ = SoundMgr.Instance.playSE(Common.Const.SE.PrologueWind, 0.6f);
        }

        float elapsedTime_ = (mCurTime_ - StateTime_[(int)State.Fall]);
        if (elapsedTime_ < 2f)
        {
            mCameraH_ -= cFallVel_ * Time.deltaTime;
        }
        else
        {
            mCameraH_ -= cFallVel_ * Time.deltaTime * 0.5f;
            if (mAudioSourceFall_ == null) {
                mAudioSourceFall_ = SoundMgr.Instance.playSE (Common.Const.SE.PrologueFall, 1f);
            }
        }
        mObj3dForest_.updateSpriteTransform(mCameraH_);

        // The two falling sprites alternate every 0.25 s of the overall clock. The SetActive below
        // runs after updateSpriteTransform and overrides the visibility it chose.
        int curHimKeyIdx = ((int)(mCurTime_ / (0.25f))) % cObj3dHimariNum;
        for (int iHim = 0; iHim < cObj3dHimariNum; ++iHim)
        {
            mObj3dHimari_[iHim].mPos.y -= cFallVel_ * Time.deltaTime;
            mObj3dHimari_[iHim].updateSpriteTransform(mCameraH_);
            mObj3dHimari_[iHim].updateSpriteOrderInLayer();
            mObj3dHimari_[iHim].mGameObj.SetActive((iHim == curHimKeyIdx));
        }

        // Clouds sit between heights 100 and 1090, so as the camera descends, those within 250
        // units below it appear and grow until they pass above it.
        updateCloud3Ds_();
    }

    void updateWhiteOut_()
    {
        if (isTimeJustPassed_(StateTime_[(int)State.WhiteOut]))
        {
            BGs[4].SetActive(true);
            // mAudioSourceWind_ is set at the Fall mark, so the fall phase must have started
            // before this runs.
            mAudioSourceWind_.Stop();
        }

        float elapsedTime_ = (mCurTime_ - StateTime_[(int)State.WhiteOut]);
        float totalTime_ = (StateTime_[(int)State.White] - StateTime_[(int)State.WhiteOut]);
        // White overlay alpha rises from 0 to 1 over 0.5 s. At 20.25 s it is 0.5.
        float alpha = elapsedTime_ / totalTime_;
        BGs[4].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, alpha);
    }

    void updateWhite_()
    {
    }

    void updateWhiteIn_()
    {
        if (isTimeJustPassed_(StateTime_[(int)State.WhiteIn]))
        {
            // At 21.5 s the fall background is swapped for the final one while the white overlay
            // still covers it, which then fades from alpha 1 to 0 over 0.5 s.
            BGs[3].SetActive(false);
            BGs[5].SetActive(true);
        }

        float elapsedTime_ = (mCurTime_ - StateTime_[(int)State.WhiteIn]);
        float totalTime_ = (StateTime_[(int)State.Chase] - StateTime_[(int)State.WhiteIn]);
        float alpha = elapsedTime_ / totalTime_;
        BGs[4].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, (1f - alpha));
    }

    void updateChase_()
    {
        if (isTimeJustPassed_(StateTime_[(int)State.Chase]))
        {
            BGs[4].SetActive(false);
            mAudioSourceRun_ = SoundMgr.Instance.playSE (Common.Const.SE.PlayerRun, 1f);
        }

        Vector2 pos = SoraoRunRoot.transform.position;
        // The running group moves right at 12 units/s.
        pos.x += 12f * Time.deltaTime;
        SoraoRunRoot.transform.position = pos;

        float elapsedTime_ = (mCurTime_ - StateTime_[(int)State.Chase]);
        // Run frames advance every 0.07 s across six images. At 0.5 s elapsed, 7 % 6 selects frame
        // 1.
        int curSrKeyIdx = ((int)(elapsedTime_ / (0.07f))) % cSoraoRunNum;
        for (int iSr = 0; iSr < cSoraoRunNum; ++iSr)
        {
            SoraoRuns[iSr].SetActive((iSr == curSrKeyIdx));
        }
    }

    void updateEnd_()
    {
        // At 25 s the scene moves on. The run sound started at the Chase mark is then stopped.
        if (isTimeJustPassed_(StateTime_[(int)State.End]))
        {
            transitScene_();
            mAudioSourceRun_.Stop ();
        }
    }

    void init_()
    {
        // Runs before the visibility setup because initPseudo3D_ parents the clouds under the fall
        // background, which is then switched off with the other backgrounds except the first.
        initPseudo3D_();

        for(int iBg = 0; iBg < cBgNum; iBg++)
        {
            BGs[iBg].SetActive((iBg == 0));
        }

        ArrowsRoot.SetActive(false);
        for (int iArr = 0; iArr < cArrowsNum; iArr++)
        {
            Arrows[iArr].SetActive(false);
        }

        OnigiriRoot.SetActive(true);
        for (int iOnigiri = 0; iOnigiri < cOnigiriNum; iOnigiri++)
        {
            Onigiris[iOnigiri].SetActive(iOnigiri == 0);
        }
        mAudioSourceEnv_ = SoundMgr.Instance.playSE(Common.Const.SE.PrologueEnv, 0.6f);
    }

    void initPseudo3D_()
    {
        mObj3dForest_ = new Obj3D();
        mObj3dForest_.mGameObj = GameObject.Find("Forest");
        mObj3dForest_.mPos = new Vector3(0f, cForestH_, 0f);
        mObj3dForest_.updateSpriteTransform(mCameraH_);

        for (int iHim = 0; iHim < cObj3dHimariNum; ++iHim)
        {
            mObj3dHimari_[iHim] = new Obj3D();
            mObj3dHimari_[iHim].mGameObj = GameObject.Find("Himari_03_" + iHim);
            // Both falling sprites share one start height and x = z = 0, so they appear at screen
            // centre at zoom 4.
            mObj3dHimari_[iHim].mPos = new Vector3(0f, cDefaultHimariH_, 0f);
            mObj3dHimari_[iHim].updateSpriteTransform(mCameraH_);
            mObj3dHimari_[iHim].updateSpriteOrderInLayer();
        }

        GameObject.Find("PrefabClouds").SetActive(false);
        int cloudKind = Cloud3D.Length;
        for (int iClou = 0; iClou < cObj3dCloudNum; ++iClou)
        {
            float x_ = 0f;
            float z_ = 0f;
            // Resamples until the cloud lies outside the central box |x| ≤ 6, |z| ≤ 4, so no cloud
            // covers the centre where the falling character is drawn.
            while (true)
            {
                x_ = Random.Range(-20f, 20f);
                z_ = Random.Range(-15f, 15f);
                if((Mathf.Abs(x_) > 6f) || (Mathf.Abs(z_) > 4f))
                {
                    break;
                }
            }
            mCloud3Ds_[iClou] = Instantiate(Cloud3D[(iClou % cloudKind)]);
            mCloud3Ds_[iClou].transform.SetParent(BGs[3].transform);

            mObj3dClouds_[iClou] = new Obj3D();
            mObj3dClouds_[iClou].mGameObj = mCloud3Ds_[iClou];
            // Heights step by 10 from 100 to 1090, with four clouds per height, since the index is
            // taken modulo 100. For example, cloud 250 is at height 600.
            mObj3dClouds_[iClou].mPos = new Vector3(x_, 100f + 10f * (iClou % 100), z_);
            mObj3dClouds_[iClou].mDefaultScale = 4f;
            mObj3dClouds_[iClou].updateSpriteOrderInLayer();
        }
    }

    void updateSoraoHimariWaitAnim_()
    {
        float keyTime = 0.5f;
        // Flips between two pose frames every 0.5 s: keyIdx is 0 for 0 to 0.5 s and 1 for 0.5 to 1
        // s.
        int keyIdx = ((int)(mCurTime_ / keyTime)) % 2;

        for (int iSora = 0; iSora < cOnigiriNum; ++iSora)
        {
            Onigiris[iSora].transform.Find("Sorao_0" + iSora).Find("Sorao_0" + iSora + "_0").gameObject.SetActive((keyIdx == 0));
            Onigiris[iSora].transform.Find("Sorao_0" + iSora).Find("Sorao_0" + iSora + "_1").gameObject.SetActive((keyIdx == 1));
        }

        // Only the first two groups have their Himari frames flipped. The third group's Himari is
        // driven by the blink in updateAlone_.
        for (int iHi = 0; iHi < 2; ++iHi)
        {
            Onigiris[iHi].transform.Find("Himari_0" + iHi).Find("Himari_0" + iHi + "_0").gameObject.SetActive((keyIdx == 0));
            Onigiris[iHi].transform.Find("Himari_0" + iHi).Find("Himari_0" + iHi + "_1").gameObject.SetActive((keyIdx == 1));
        }
    }

    void updateOnigiriPos_()
    {
        float amp = 0.2f;
        float period = 2f;
        // Vertical bob of ±0.2 units with a 2 s period. It sets the absolute y, so any authored y
        // offset is replaced.
        float posY = amp * Mathf.Sin((2f * Mathf.PI) / period * mCurTime_);

        Vector3 OnigiriPos = OnigiriRoot.transform.position;
        OnigiriPos.y = posY;
        OnigiriRoot.transform.position = OnigiriPos;
    }

    void updateCloudsPos_()
    {
        float speed = 1f;
        float change = speed * Time.deltaTime;
        for (int iClou = 0; iClou < cCloudsNum; iClou++)
        {
            Vector3 cloudPos = Clouds[iClou].transform.position;
            cloudPos.x -= change;
            // Two cloud strips scroll left at 1 unit/s. A strip that passes x = −28 jumps right by
            // 56, so the strips must be placed 28 units apart to tile.
            if(cloudPos.x < -28f)
            {
                cloudPos.x += 28f * cCloudsNum;
            }
            Clouds[iClou].transform.position = cloudPos;
        }
    }

    void updateArrowsAngle_()
    {
        for (int iArr = 0; iArr < cArrowsNum; ++iArr)
        {
            Rigidbody2D arrowRigidBody2D = Arrows[iArr].GetComponent<Rigidbody2D>();
            // Atan2 gives the velocity angle from +x. Subtracting 90° points each sprite's up axis
            // along its flight.
            float r = (Mathf.Atan2(arrowRigidBody2D.velocity.y, arrowRigidBody2D.velocity.x) * Mathf.Rad2Deg) - 90f;
            Arrows[iArr].transform.eulerAngles = new Vector3(0f, 0f, r);
        }
    }

    void updateCloud3Ds_()
    {
        for (int iClou = 0; iClou < cObj3dCloudNum; ++iClou)
        {
            mObj3dClouds_[iClou].updateSpriteTransform(mCameraH_);
        }
    }
}
