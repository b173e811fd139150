/*
 * Runs the player character's aiming and shooting from mouse or touch input, plus hit handling and
 * a scripted run. Start finds the game manager, heart UI and bullet UI by scene object name, and
 * clones one trajectory dot into a row of arc markers. Each Update counts down the post-hit
 * invulnerability timer, then stops while the Damage animation plays, fades the run sound, and
 * handles aiming only while GameMgr reports the Game state and the bullet UI allows a shot. A
 * press enters Ready, dragging redraws the predicted arc, and a release in Ready spawns a bullet
 * aimed by the drag offset. Enemy contact takes a heart and moves the player to a no-damage layer
 * until the timer or endDamage restores it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Common;

public class Player : MonoBehaviour
{
    // 射撃したいバレットのPrefabを入れる
    public GameObject mBullet;
    /// <summary>
    /// Handle returned by run(). Update lowers its volume as the player passes x = 15 and stops and
    /// clears it past x = 20. OnDestroy stops it if it is still playing.
    /// </summary>
    private AudioSource mRunSeHandle_ = null;


    /// <summary>
    /// Update calls the game manager and bullet UI with no null check, so the scene must hold
    /// objects named GameMgr and UIBullets.
    /// </summary>
    private GameMgr mGameMgrScript_ = null;
    private UIHeart mUiHeartsScript_ = null;
    private UIBullet mUiBulletsScript_ = null;
    private LineRenderer mLineRenderer_ = null;
    private Animator mAnimator_ = null;
    private GameObject mBulletTrajectoryRoot_ = null;

    /// <summary>
    /// Count of dots in the predicted arc. Dot 0 is the authored child and the rest are clones of
    /// it.
    /// </summary>
    private static readonly int cBulletTrajectoryPoitNum = 12;


    /// <summary>
    /// Compared with the fullPathHash of animator layer 0, so these strings must match the full
    /// state paths in the controller.
    /// </summary>
    private static readonly int cStateHashWait   = Animator.StringToHash("Base Layer.Wait");
    private static readonly int cStateHashDamage = Animator.StringToHash("Base Layer.Damage");
    private static readonly int cStateHashReady = Animator.StringToHash("Base Layer.Ready");
    private static readonly int cStateHashShot = Animator.StringToHash("Base Layer.Shot");

    private GameObject[] mBulletTrajectoryPoints_ = new GameObject[cBulletTrajectoryPoitNum];
    /// <summary>
    /// When false, Update also sets each dot's alpha so the arc fades out along its length. When
    /// true, the dots keep whatever colour they already have.
    /// </summary>
    private bool mIsBulletTrajectoryVisible_ = false;
    /// <summary>
    /// Seconds of invulnerability left. Zero means the player can be hit. A hit sets it to 0.4375.
    /// </summary>
    private float mNoDamageTime_ = 0f;

    /// <summary>
    /// World position where Ready began or where the drag sound last played. It limits that sound
    /// to once per 1.25 units of drag.
    /// </summary>
    Vector3 mLastTouchPos_ = new Vector3();




    void Start()
    {
        GameObject nodeGameMgr = GameObject.Find ("GameMgr");
        if (nodeGameMgr != null) {
            mGameMgrScript_ = nodeGameMgr.GetComponent<GameMgr>();
        }

        GameObject nodeGameUiHearts = GameObject.Find ("UIHearts");
        if (nodeGameUiHearts != null) {
            mUiHeartsScript_ = nodeGameUiHearts.GetComponent<UIHeart>();
        }

        GameObject nodeGameUiBullets = GameObject.Find ("UIBullets");
        if (nodeGameUiBullets != null) {
            mUiBulletsScript_ = nodeGameUiBullets.GetComponent<UIBullet>();
        }

        mLineRenderer_ = this.gameObject.GetComponent<LineRenderer> ();
        mLineRenderer_.sortingLayerName = "Default";
        mLineRenderer_.sortingOrder = 1;
        mAnimator_ = GetComponent<Animator> ();
        mAnimator_.SetFloat ("WaitSpeed", 1.2f);

        // Requires a child named Trajectory that holds a child named Point. All dots are parented
        // under this root, so switching the root on or off shows or hides the whole arc.
        mBulletTrajectoryRoot_ = transform.Find ("Trajectory").gameObject;
        mBulletTrajectoryPoints_ [0] = mBulletTrajectoryRoot_.transform.Find ("Point").gameObject;
        for (int iPoint = 1; iPoint < cBulletTrajectoryPoitNum; ++iPoint) {
            mBulletTrajectoryPoints_ [iPoint] = Instantiate (mBulletTrajectoryPoints_ [0]);
            mBulletTrajectoryPoints_ [iPoint].transform.parent = mBulletTrajectoryRoot_.transform;
        }
        mBulletTrajectoryRoot_.SetActive (false);

        mNoDamageTime_ = 0f;
    }


    void Update()
    {
        // Runs before the Damage-state early return, so the timer keeps counting during the hit
        // animation.
        if (mNoDamageTime_ > 0f) {
            mNoDamageTime_ -= Time.deltaTime;
            if (mNoDamageTime_ <= 0f) {
                mNoDamageTime_ = 0f;
                // The normal layer comes back only if a heart remains. A dead player stays on
                // PlayerNoDamage.
                if (isAlive ()) {
                    gameObject.layer = LayerMask.NameToLayer ("Player");
                }
            }
        }


        // Read once per frame and used for every check below, so a trigger set this frame is not
        // seen until the animator updates.
        int curStateHash = mAnimator_.GetCurrentAnimatorStateInfo (0).fullPathHash;
        if (curStateHash == cStateHashDamage)
        {
            return;
        }


        // Only run() makes the body kinematic, so this fade applies to the scripted run alone.
        if (GetComponent<Rigidbody2D> ().isKinematic) {
            float pos_x_ = transform.position.x;
            if (pos_x_ > 15f) {
                if (mRunSeHandle_ != null && mRunSeHandle_.isPlaying) {
                    if (pos_x_ > 20f) {
                        mRunSeHandle_.Stop ();
                        mRunSeHandle_ = null;
                    } else {
                        // Volume falls linearly from 1 at x = 15 to 0 at x = 20. For example, x =
                        // 17.5 gives (20 − 17.5) / 5 = 0.5.
                        mRunSeHandle_.volume = (20f - pos_x_) / 5f;
                    }
                }
            }
        }


        // Outside the Game state, any aim in progress is cancelled and the arc is hidden on every
        // frame.
        if (mGameMgrScript_.getGameState () != GameMgr.GameState.Game) {
            if (curStateHash == cStateHashReady) {
                mAnimator_.SetTrigger ("TrgCancelReady");
            }
            mLineRenderer_.positionCount = 0;
            mBulletTrajectoryRoot_.SetActive (false);
            return;
        }


        bool isEnableBulletShot = mUiBulletsScript_.isEnableShot ();

        if (isEnableBulletShot) {
            // GetMouseButton is true on every held frame, including the press frame.
            // GetMouseButtonUp covers the release frame.
            if (Input.GetMouseButton (0) || Input.GetMouseButtonUp (0)) {
                Vector3 mouseTapPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
                mouseTapPos.z = 0.0f;
                Vector3 bulletSrcPos = transform.position;
                // The shot starts 0.3 units right of and 1 unit above the player's pivot.
                bulletSrcPos.x += 0.3f;
                bulletSrcPos.y++;
                // The target is kept at least 1 unit above the origin, so the offset's y is always
                // ≥ 1 and every shot goes upward. For example, tapping at y = −5 with the origin
                // at y = 0 gives a target y of 1.
                mouseTapPos.y = Mathf.Max (mouseTapPos.y, bulletSrcPos.y + 1f);
                Vector3 difPos2Touch = mouseTapPos - bulletSrcPos;
                bool isEasterEgg = false;
                if (Input.GetMouseButtonUp (0)) {
                    if (curStateHash == cStateHashReady) {
                        if (isEnableBulletShot) {
                            GameObject clone = Instantiate (mBullet, bulletSrcPos, transform.rotation);
                            Bullet bulletScript = clone.GetComponent<Bullet> ();
                            if (isEasterEgg) {
                                difPos2Touch.x = -0.5f;
                                difPos2Touch.y = 0f;
                            }
                            // The bullet gets the raw offset from the origin to the clamped
                            // target. The preview below turns the same offset into a velocity with
                            // Bullet.GetVelocity.
                            bulletScript.init (difPos2Touch);
                            mUiBulletsScript_.shot ();
                            mAnimator_.SetTrigger ("TrgShot");
                            AudioSource shootSe = SoundMgr.Instance.playSE ((isEasterEgg)? Const.SE.Lalalala : Const.SE.PlayerShot, 1f);
                            // Pitch is the drag length divided by 10, held to the range 0.75 to
                            // 1.5. An offset of length 12 gives 1.2, and length 5 gives 0.5, which
                            // is raised to 0.75.
                            float shootSePitch = Mathf.Clamp (difPos2Touch.magnitude / 10, 0.75f, 1.5f);
                            shootSe.pitch = shootSePitch;
                        } else {
                            mAnimator_.SetTrigger ("TrgCancelReady");
                        }
                    }
                    mLineRenderer_.positionCount = 0;
                    mBulletTrajectoryRoot_.SetActive (false);
                } else {
                    if (Input.GetMouseButtonDown (0)) {
                        // A new aim may begin from Wait or Shot. The press point seeds the
                        // drag-sound distance check, and the return skips drawing the arc on this
                        // first frame.
                        if (curStateHash == cStateHashWait || curStateHash == cStateHashShot) {
                            mAnimator_.SetTrigger ("TrgReady");
                            SoundMgr.Instance.playSE (Common.Const.SE.PlayerReady, 1f);
                            mLastTouchPos_ = mouseTapPos;
                            return;
                        }
                    }
                    if (curStateHash == cStateHashReady) {
                        mBulletTrajectoryRoot_.SetActive (!isEasterEgg);
                        if (!isEasterEgg) {
                            Vector2 vel = Bullet.GetVelocity (difPos2Touch);
                            // The preview uses 70% of the project's 2D gravity.
                            float gravity_ = Physics2D.gravity.y * 0.7f;

                            // Solves y0 + vy·t + ½·g·t² = −3 after doubling it into a·t² + b·t + c
                            // = 0, giving the time the shot reaches y = −3. Since a is negative,
                            // this root is the positive one. If g were −10, with vy = 5 and y0 =
                            // 0, then t = (−10 − √340) / −20 ≈ 1.42.
                            float a_ = gravity_;
                            float b_ = 2f * vel.y;
                            float c_ = 2f * (bulletSrcPos.y - (-3f));
                            float maxDeltaTime = (-b_ - Mathf.Sqrt (b_ * b_ - 4f * a_ * c_)) / (2f * a_);

                            float trajectoryA = 1f;
                            for (int iPoint = 0; iPoint < cBulletTrajectoryPoitNum; ++iPoint) {
                                // Dots sit at (i+1)/13 of that time, so none is at the launch
                                // point and the last is at 12/13 of the flight.
                                float deltaTime = maxDeltaTime / (cBulletTrajectoryPoitNum + 1) * (iPoint + 1);
                                float points_x_ = bulletSrcPos.x + vel.x * deltaTime;
                                float points_y_ = bulletSrcPos.y + vel.y * deltaTime + 0.5f * gravity_ * deltaTime * deltaTime;
                                mBulletTrajectoryPoints_ [iPoint].transform.position = new Vector2 (points_x_, points_y_);
                                // The fade value drops by 1/3 per dot, and alpha = 1 − (1 −
                                // value)². Dots 0 through 3 get alpha 1, 0.89, 0.56 and 0. Past
                                // dot 3 the formula goes below zero.
                                if (!mIsBulletTrajectoryVisible_) {
                                    float trajectoryA2 = trajectoryA;

                                    trajectoryA2 = 1f - trajectoryA2;
                                    trajectoryA2 = 1f - trajectoryA2 * trajectoryA2;

                                    mBulletTrajectoryPoints_ [iPoint].GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, trajectoryA2);
                                    trajectoryA -= 1f / cBulletTrajectoryPoitNum * 4;
                                }
                            }
                        }

                        // Plays the drag sound each time the pointer has moved more than 1.25
                        // units since the last play.
                        if ((mouseTapPos - mLastTouchPos_).sqrMagnitude > 1.25f * 1.25f) {
                            mLastTouchPos_ = mouseTapPos;
                            SoundMgr.Instance.playSE (Common.Const.SE.PlayerReadyDrag, 1f);
                        }
                    } else {
                        // A held button outside the Ready state shows no arc.
                        mLineRenderer_.positionCount = 0;
                        mBulletTrajectoryRoot_.SetActive (false);
                    }
                }
            }
        }
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        // Any Enemy that touches the player is moved to EnemyNoDamage, even during invulnerability
        // or after death.
        if (col.gameObject.tag == "Enemy")
        {
            col.gameObject.layer = LayerMask.NameToLayer("EnemyNoDamage");

            // Contact during the invulnerability window costs no heart.
            if (mNoDamageTime_ > 0f) {
                return;
            }
            if (isAlive())
            {
                mUiHeartsScript_.damage();
                mAnimator_.SetTrigger("TrgDamage");
                // The player stays on PlayerNoDamage until the Update timer runs out or endDamage
                // runs, whichever comes first, provided a heart remains.
                gameObject.layer = LayerMask.NameToLayer("PlayerNoDamage");
                SoundMgr.Instance.playSE(Common.Const.SE.PlayerDamage, 0.8f);

                mNoDamageTime_ = 0.4375f;

                // Tells the game manager that a hit happened this stage.
                mGameMgrScript_.setNoDamageFailed ();

                Debug.Log ("Damage");
            }
        }
    }


    void OnDisable()
    {
        // Cancels an aim in progress so the arc is not left showing while the object is disabled.
        int curStateHash = mAnimator_.GetCurrentAnimatorStateInfo (0).fullPathHash;
        if (curStateHash == cStateHashReady) {
            mAnimator_.SetTrigger ("TrgCancelReady");
            mLineRenderer_.positionCount = 0;
            mBulletTrajectoryRoot_.SetActive (false);
        }
    }


    void OnDestroy ()
    {
        if (mRunSeHandle_ != null && mRunSeHandle_.isPlaying) {
            mRunSeHandle_.Stop ();
        }
    }


    /// <summary>
    /// Sends the animator from Damage back to Wait and restores the Player layer, but only when a
    /// heart remains. Otherwise the Damage state and the no-damage layer are left as they are.
    /// </summary>
    public void endDamage()
    {
        if (isAlive ()) {
            mAnimator_.SetTrigger ("TrgDamageToWait");
            gameObject.layer = LayerMask.NameToLayer ("Player");
            Debug.Log ("EndDamage -> Wait");
        } else {
            Debug.Log ("EndDamage");
        }
    }


    /// <summary>
    /// Life depends only on the heart UI. Both the damage logic and the layer restore ask it.
    /// </summary>
    public bool isAlive()
    {
        return mUiHeartsScript_.isAlive ();
    }


    /// <summary>
    /// Makes the body kinematic and moves it right at a fixed 10 units/s, so gravity and collision
    /// forces no longer steer it. Update then fades the run sound by x position.
    /// </summary>
    public void run()
    {
        mAnimator_.SetTrigger ("TrgRun");
        mRunSeHandle_ = SoundMgr.Instance.playSE (Common.Const.SE.PlayerRun, 1f);

        GetComponent<Rigidbody2D> ().isKinematic = true;
        GetComponent<Rigidbody2D> ().velocity = new Vector2 (10f, 0f);
    }

    /// <summary>
    /// Only controls the fade applied to the dots in Update. It does not show or hide the arc.
    /// </summary>
    public void setBulletTrajectoryVisible(bool isVisible)
    {
        mIsBulletTrajectoryVisible_ = isVisible;
    }
}
