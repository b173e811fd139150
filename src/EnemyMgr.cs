/*
 * Holds a running enemy count that callers raise and lower, logging each change. Nothing stops the
 * count from going negative.
 */
using UnityEngine;

public class EnemyMgr : MonoBehaviour
{
    int mEnemyNum_;

    public void incEnemyNum()
    {
        mEnemyNum_++;
        Debug.Log("incEnemyNum() -> " + mEnemyNum_);
    }
    public void decEnemyNum()
    {
        mEnemyNum_--;
        Debug.Log("decEnemyNum() -> " + mEnemyNum_);
    }
    public int getEnemyNum()
    {
        return mEnemyNum_;
    }
}
