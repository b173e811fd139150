/*
 * Makes a level circle on the map tappable and shows the level's number and progress. A press
 * inside the circle, released without moving 0.4 units away, asks MapMgr to load the level. A
 * static flag lets only one circle hold a press at a time. Circles for levels not yet opened stay
 * Inactive and ignore input; in debug builds, a long hold changes the level's saved state and
 * reloads the map.
 */
using UnityEngine;

public class MapCircle : MonoBehaviour
{
  public int LevelNo;
  public bool IsPlayerFlip;

  private enum TouchState
  {
    Inactive, // The circle hasn't been actived.
    Wait,     // The circle can be touched now.
    Touched,  // Touched the circle now.
    TouchedInvalid, // Touched the circle, but released on the other place.
  }
  /// <summary>
  /// Defaults to Inactive; Start sets Wait only for saved levels at Opened or above.
  /// </summary>
  private TouchState mTouchState_;

  /// <summary>
  /// Shared by all circles. It is reset in Start and OnEnable so that a press cut short by
  /// disabling cannot block the other circles.
  /// </summary>
  private static bool sIsAnyCircleTouched_ = false;

  private Vector3 mTouchBeginPos_;
  private Vector3 mDefaultScale_;

  private int mTouchFrame_;

  // Use this for initialization
  void Start()
  {
    GetComponentInChildren<TextMesh>().text = "" + LevelNo;

    string levelName = Common.Const.cLevelName[LevelNo];

    if (SaveDataMgr.Instance.isExistLevel(levelName))
    {
      Common.Const.LevelState levelState = SaveDataMgr.Instance.getLevelState(levelName);
      // Picks the look by seeking the Level animation to levelState / 6 of its length; e.g. state
      // 3 plays from 0.5.
      GetComponent<Animator>().Play("Level", 0, 1.0f * (int)levelState / 6);

      if (levelState >= Common.Const.LevelState.Opened)
      {
        mTouchState_ = TouchState.Wait;
      }
    }

    mDefaultScale_ = transform.localScale;
    sIsAnyCircleTouched_ = false;
  }

  // Update is called once per frame
  void Update()
  {
    if (mTouchState_ == TouchState.Inactive)
    {
      return;
    }

    if (mTouchState_ == TouchState.Wait)
    {
      if (!sIsAnyCircleTouched_ && Input.GetMouseButtonDown(0))
      {
        Vector3 touchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector2 touchDiff = new Vector2(
          touchPos.x - transform.position.x,
          touchPos.y - transform.position.y
        );
        // The hit test compares squared distance to the squared collider radius scaled by x. The
        // variable holds the plain radius until the next line squares it.
        float radiusSq = GetComponent<CircleCollider2D>().radius * transform.localScale.x;
        radiusSq *= radiusSq;

        if (touchDiff.sqrMagnitude <= radiusSq)
        {
          mTouchState_ = TouchState.Touched;
          mTouchBeginPos_ = touchPos;
          sIsAnyCircleTouched_ = true;

          transform.localScale = mDefaultScale_ * 1.1f;

          mTouchFrame_ = 0;

          SoundMgr.Instance.playSE(Common.Const.SE.MapCircleTouch, 1.0f);

          Debug.Log("[" + LevelNo + "]Touched.");
        }
      }
    }
    else
    {
      if (Input.GetMouseButtonUp(0))
      {
        // Only a release while still Touched loads the level; any release resets the state, the
        // shared flag and the scale.
        if (mTouchState_ == TouchState.Touched)
        {
          GameObject.Find("MapMgr").GetComponent<MapMgr>().requestLoadLevel(LevelNo);
          SoundMgr.Instance.playSE(Common.Const.SE.MapCircleDecide, 0.6f);
        }
        mTouchState_ = TouchState.Wait;
        sIsAnyCircleTouched_ = false;
        transform.localScale = mDefaultScale_;

        Debug.Log("[" + LevelNo + "]Released.");
      }
      else if (mTouchState_ == TouchState.Touched)
      {
        Vector3 touchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector3 touchDiff = touchPos - mTouchBeginPos_;
        // Moving 0.4 world units or more from the press point cancels the touch, so the release
        // then loads nothing.
        float radiusSq = 0.4f;
        radiusSq *= radiusSq;

        if (touchDiff.sqrMagnitude >= radiusSq)
        {
          mTouchState_ = TouchState.TouchedInvalid;
          transform.localScale = mDefaultScale_;
          Debug.Log("[" + LevelNo + "]TouchedInvalid.");
        }
        else if (Debug.isDebugBuild)
        {
          // If the opened circle is long-tapped in a debug build, level-up the state.
          if (++mTouchFrame_ == Application.targetFrameRate * 2)
          {
            string levelName = Common.Const.cLevelName[LevelNo];
            Common.Const.LevelState levelState = SaveDataMgr.Instance.getLevelState(levelName);
            if (levelState < Common.Const.LevelState.Cleared3)
            {
              // Advances one state but never to less than Cleared1, so e.g. Opened goes straight
              // to Cleared1; Cleared3 wraps back to Opened. The map then reloads to show the
              // change.
              Common.Const.LevelState newState = levelState + 1;
              if (newState < Common.Const.LevelState.Cleared1)
              {
                newState = Common.Const.LevelState.Cleared1;
              }
              SaveDataMgr.Instance.tryUpdateLevelState(levelName, newState);

              SceneMgr.Instance.transitScene("Map", false, true);
            }
            else if (levelState == Common.Const.LevelState.Cleared3)
            {
              Common.Const.LevelState newState = Common.Const.LevelState.Opened;
              SaveDataMgr.Instance.setLevelState(levelName, newState);

              SceneMgr.Instance.transitScene("Map", false, true);
            }
          }
        }
      }
    }
  }

  void OnEnable()
  {
    // OnEnable also runs before Start, while the state is still Inactive, so at that point it does
    // nothing.
    if (mTouchState_ != TouchState.Inactive)
    {
      mTouchState_ = TouchState.Wait;
      sIsAnyCircleTouched_ = false;
    }
  }
}
