/*
 * Sets the game to 30 fps, and makes Time.captureFramerate step game time by 1/30 s per frame;
 * DialogMgr's click delay is derived from that rate.
 */
using UnityEngine;

public class ConfigMgr : MonoBehaviour
{
    public void init()
    {
        Application.targetFrameRate = 30;
        Time.captureFramerate = 30;
    }

    public static ConfigMgr Instance
    {
        get
        {
            return SingletonMgr.Instance.ConfigMgrInstance;
        }
    }
}
