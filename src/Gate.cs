/*
 * Shows a map gate between worlds, with the player's total stars over NeedStarNum on its text.
 * Start picks the state from the locking level's save state and the opened world index, and seeks
 * the "State" animation to match. Only while the gate is Closed, Update tests a mouse press
 * against the scaled box collider and asks MapMgr to open the world.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Gate : MonoBehaviour
{
    private enum State
    {
        Inactive = 0,
        Closed,
        Opened,
    }

    /// <summary>
    /// Start indexes cLevelName with it, so it has to be set to a valid level index.
    /// </summary>
    public int LockingLevelNo = -1;
    /// <summary>
    /// A negative index keeps the gate Closed once its level is cleared, and its animation shows
    /// the end of the clip.
    /// </summary>
    public int UnlockedWorldIndex;
    public int NeedStarNum = 100;

    private State mState_ = State.Inactive;

    void Start()
    {
        int totalStarNum = SaveDataMgr.Instance.calcTotalStarNum();
        GetComponentInChildren<TextMesh>().text = "" + totalStarNum + "/" + NeedStarNum;

        // Decide own state.
        string saveKey = Common.Const.cLevelName[LockingLevelNo];
        Common.Const.LevelState levelState = SaveDataMgr.Instance.getLevelState(saveKey);
        // The gate stays Inactive until the locking level has been cleared at least once, whatever
        // the world index.
        if (levelState < Common.Const.LevelState.Cleared1) {
            mState_ = State.Inactive;
        } else if (UnlockedWorldIndex > SaveDataMgr.Instance.OpenedWorldIndex || UnlockedWorldIndex < 0) {
            mState_ = State.Closed;
        } else {
            mState_ = State.Opened;
        }

        // Set animation.
        if (mState_ == State.Opened) {
            GetComponent<Animator>().Play("State", 0, 0.0f);
        } else if (UnlockedWorldIndex < 0) {
            GetComponent<Animator>().Play("State", 0, 1.0f);
        } else {
            // Each world index seeks its own point in the clip. If cWorldMax is 4, world 2 seeks 2
            // / 5 = 0.4.
            GetComponent<Animator>().Play("State", 0, 1.0f * UnlockedWorldIndex / (Common.Const.cWorldMax + 1));
        }
    }

    void Update()
    {
        if (mState_ == State.Closed && Input.GetMouseButtonDown(0)) {
            // Convert to.
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // The press is made relative to the gate, then compared with the collider box scaled
            // by localScale.
            Vector2 touchPos = new Vector2(worldPos.x - transform.position.x, worldPos.y - transform.position.y);
            Vector2 boxPos = GetComponent<BoxCollider2D>().offset;
            Vector2 boxSize = GetComponent<BoxCollider2D>().size;

            // Resize.
            boxPos.x *= transform.localScale.x;
            boxPos.y *= transform.localScale.y;
            boxSize.x *= transform.localScale.x;
            boxSize.y *= transform.localScale.y;

            // Request to open world.
            if (boxPos.x - boxSize.x / 2 <= touchPos.x && touchPos.x <= boxPos.x + boxSize.x / 2 && boxPos.y - boxSize.y / 2 <= touchPos.y && touchPos.y <= boxPos.y + boxSize.y / 2) {
                bool isSucceeded = GameObject.Find("MapMgr").GetComponent<MapMgr>().requestOpenWorld(UnlockedWorldIndex, NeedStarNum);
                if (isSucceeded) {
                    // Once Opened, Update ignores further presses, so a success can't be requested
                    // twice.
                    mState_ = State.Opened;
                    GetComponent<Animator>().Play("State", 0, 0.0f);
                    SoundMgr.Instance.playSE(Common.Const.SE.MapOpenWorld);
                } else {
                    SoundMgr.Instance.playSE(Common.Const.SE.MapCantOpenWorld);
                }
            }
        }
    }
}
