using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI>コイン
/// </summary>
public class UICoin : MonoBehaviour
{
    //コイン数表示用テキスト
    Text mCoinNum_ = null;

    //コイン数表示用テキスト影
    Text mCoinNumS_ = null;

    /// <summary>
    /// Start is called before the first frame update
    /// </summary>
    void Start()
    {
        //テキスト取得
        mCoinNum_ = gameObject.transform.Find("CoinNum").GetComponent<Text>();
        mCoinNumS_ = gameObject.transform.Find("CoinNumS").GetComponent<Text>();

        //表示を更新
        updateCoinNum();
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update()
    {
        
    }

    /// <summary>
    /// 表示更新
    /// </summary>
    public void updateCoinNum()
    {
        // The main text and its shadow get the same value. Adding an empty string turns the count
        // into text, so 1200 becomes "1200".
        mCoinNumS_.text = mCoinNum_.text = string.Empty + SaveDataMgr.Instance.CoinNum;
    }
}
