/*
 * Scrolls the map background vertically between worlds by touch. A vertical drag of DragLimitDY or
 * more moves one world up or down, and a shorter drag springs back. World i sits at base Y minus
 * ScrollDY × i; e.g. with ScrollDY 14, world 2 is 28 below base. The current world is static, so
 * it survives reloads of the map. Update runs a Wait, Touch, Drag, then DragCancel or Scroll state
 * machine, and it only reaches opened worlds.
 */
using UnityEngine;

public class MapBG : MonoBehaviour
{
  enum State
  {
    Wait,
    Touch,
    Drag,
    DragCancel,
    Scroll,
  }
  private State mState_;

  /// <summary>
  /// The object's Y at Start, used as world 0's position.
  /// </summary>
  private float cBasePosY_;

  /// <summary>
  /// Static so the world on show persists when the map scene is loaded again.
  /// </summary>
  private static int msWorldIndex_ = 0;
  private int mGoalWorldIndex_;

  // Common.
  private Vector3 mTouchStartPos_;

  // For Drag.
  public float DragStartDY = 0.1f;
  public float DragLimitDY = 1.0f;

  // For Scroll.
  public float ScrollDY = 14.0f;
  public float ScrollSpeed  = 0.1f;
  public float CancelSpeed  = 0.2f;
  public float ScrollEndDY  = 0.02f;

  // Use this for initialization
  void Start()
  {
    mState_ = State.Wait;

    // Coming from Title shows the newest opened world; otherwise the remembered world is kept,
    // clamped to the opened ones.
    if (SceneMgr.Instance.getPrevSceneName() == "Title") {
      msWorldIndex_ = SaveDataMgr.Instance.OpenedWorldIndex;
    }

    if (msWorldIndex_ > SaveDataMgr.Instance.OpenedWorldIndex)
    {
      msWorldIndex_ = SaveDataMgr.Instance.OpenedWorldIndex;
    }

    mGoalWorldIndex_ = msWorldIndex_;

    cBasePosY_ = transform.position.y;
    transform.position = new Vector3(0.0f, getCurBasePosY_(), 0.0f);
  }

  // Update is called once per frame
  void Update()
  {
    int maxWorldIndex = SaveDataMgr.Instance.OpenedWorldIndex;
    // With only the first world opened there is nowhere to scroll, so all input is ignored.
    if (maxWorldIndex == 0)
    {
      return;
    }

    switch (mState_)
    {
      case State.Wait: {
        if (Input.GetMouseButtonDown(0))
        {
          mTouchStartPos_ = Camera.main.ScreenToWorldPoint(Input.mousePosition);
          mState_ = State.Touch;
          Debug.Log("State.Wait -> State.Touch");
        }
        break;
      }

      case State.Touch: {
        if (Input.GetMouseButton(0))
        {
          Vector3 curTouchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
          float touchDY = curTouchPos.y - mTouchStartPos_.y;
          // A move of at least DragStartDY turns a press into a drag; releasing earlier returns to
          // Wait.
          if (Mathf.Abs(touchDY) >= DragStartDY)
          {
            mState_ = State.Drag;
            Debug.Log("State.Touch -> State.Drag");
          }
        }
        else
        {
          mState_ = State.Wait;
          Debug.Log("State.Touch -> State.Wait");
        }
        break;
      }

      case State.Drag: {
        if (Input.GetMouseButton(0))
        {
          Vector3 curTouchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
          float touchDY = curTouchPos.y - mTouchStartPos_.y;

          // Follows the finger within ±DragLimitDY. Dragging up at the first world or down at the
          // last is held at zero.
          touchDY = Mathf.Clamp(touchDY, -DragLimitDY, DragLimitDY);

          // Not to move to inexistent world.
          if (
            (msWorldIndex_ == 0                        && touchDY > 0.0f) ||
            (msWorldIndex_ == Common.Const.cWorldMax - 1 && touchDY < 0.0f)
          )
          {
            touchDY = 0.0f;
          }

          transform.position = new Vector3(0.0f, getCurBasePosY_() + touchDY, 0.0f);
        }
        else
        {
          Vector3 curTouchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
          float touchDY = curTouchPos.y - mTouchStartPos_.y;

          bool isCancel = false;
          // Release uses the unclamped distance. Under DragLimitDY springs back; otherwise
          // dragging down goes to the next world and dragging up to the previous one. E.g. from
          // world 1, a drag of -1.2 targets world 2, which is allowed only if it is opened.
          if (Mathf.Abs(touchDY) < DragLimitDY)
          {
            isCancel = true;
          }
          else
          {
            int worldIndex = msWorldIndex_ - (int)Mathf.Sign(touchDY);
            if (worldIndex < 0 || worldIndex > maxWorldIndex)
            {
              isCancel = true;
            }
          }

          if (isCancel)
          {
            mGoalWorldIndex_ = msWorldIndex_;
            mState_ = State.DragCancel;
            Debug.Log("State.Drag -> State.DragCancel");
          }
          else
          {
            mGoalWorldIndex_ = msWorldIndex_ - (int)Mathf.Sign(touchDY);
            mState_ = State.Scroll;

            if (touchDY < 0.0f) {
              SoundMgr.Instance.playSE(Common.Const.SE.MapBgScrollUp, 0.8f);
            }
            else {
              SoundMgr.Instance.playSE(Common.Const.SE.MapBgScrollDown, 0.8f);
            }

            Debug.Log("State.Drag -> State.Scroll");
          }
        }
        break;
      }

      case State.DragCancel:
      case State.Scroll: {
        float diffY = getGoalPosY_() - transform.position.y;
        // Eases toward the goal by a fixed share of the remaining distance each frame (CancelSpeed
        // or ScrollSpeed) and snaps once within ScrollEndDY. E.g. 14 units at 0.1 takes about 63
        // frames. The world index is committed only on arrival.
        if (Mathf.Abs(diffY) <= ScrollEndDY)
        {
          transform.position = new Vector3(0.0f, getGoalPosY_(), 0.0f);
          msWorldIndex_ = mGoalWorldIndex_;
          Debug.Log("State." + mState_.ToString()
            + "-> State.Wait ( WorldIndex = " + msWorldIndex_ + " )");
          mState_ = State.Wait;
        }
        else
        {
          float scrollDY = (mState_ == State.DragCancel) ? diffY * CancelSpeed : diffY * ScrollSpeed;
          if (Mathf.Abs(scrollDY) > Mathf.Abs(diffY))
          {
            scrollDY = diffY;
          }

          transform.position = new Vector3(0.0f, transform.position.y + scrollDY, 0.0f);

          // Scrolling でも Touch を受け付ける。
          if (mState_ == State.Scroll && Input.GetMouseButton(0))
          {
            // A press during a scroll finishes it at once and starts a new touch from there.
            transform.position = new Vector3(0.0f, getGoalPosY_(), 0.0f);
            msWorldIndex_ = mGoalWorldIndex_;
            mTouchStartPos_ = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            mState_ = State.Touch;
            Debug.Log("State.Scroll -> State.Touch");
          }
        }
        break;
      }
    }
  }

  void OnDestroy()
  {
    // Commits the target world if the scene ends during a scroll.
    msWorldIndex_ = mGoalWorldIndex_;
  }

  private float getCurBasePosY_()
  {
    return cBasePosY_ - ScrollDY * msWorldIndex_;
  }
  private float getGoalPosY_()
  {
    // Works out to cBasePosY_ - ScrollDY × mGoalWorldIndex_.
    return getCurBasePosY_() - ScrollDY * (mGoalWorldIndex_ - msWorldIndex_);
  }
}
