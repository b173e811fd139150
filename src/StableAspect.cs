/*
 * Fits a 1280x720 design into any screen. The orthographic size is 720 / 2 / 64 = 5.625, and the
 * viewport rect adds bars on whichever axis has spare room.
 */
using UnityEngine;

//対応する解像度を変えても画面が真ん中に持ってこれるよーに
public class StableAspect : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		//アタッチしてるゲームオブジェクトからカメラを参照して
		mCamera_ = GetComponent <Camera>();
		//カメラの参照範囲を変更してく
		mCamera_.orthographicSize = mHeight_ / 2 / mPixelPerUnit_;
		
		//スクリーンの高さ/スクリーンの横幅
		//小数点以下が出るので、floatで囲っておく
		float targetAspect = (float)Screen.height / (float)Screen.width;
		//mHeight_(720) / mWidth_(1280)
		float rate = mHeight_ / mWidth_;

		//スクリーンの比率が大きいか
		if (rate > targetAspect) {
			//mHeight_をスクリーンの高さで除算して割合を取る
			float _zoom = mHeight_ / Screen.height;
			//カメラ参照の横軸を調整
			float _newZoomW = mWidth_ / ( Screen.width * _zoom );
			// On a 2400x1080 screen the zoom is 720 / 1080 and the width is 1280 / 1600 = 0.8,
			// leaving a 0.1 bar at each side.
			mCamera_.rect = new Rect( ( 1 - _newZoomW ) / 2 , 0 , _newZoomW , 1 );
		}
		else {
			//mWidth_をスクリーンの横幅で除算して割合を取る
			float _zoom = mWidth_ / Screen.width;
			//カメラ参照の縦軸を調整
			float _newZoomH = mHeight_ / ( Screen.height * _zoom );
			// On a 1920x1200 screen the height is 720 / 800 = 0.9, with 0.05 bars at the top and
			// bottom.
			mCamera_.rect = new Rect( 0 , ( 1 - _newZoomH ) / 2 , 1 , _newZoomH );
		}
	}

	private Camera mCamera_;	//カメラ格納

	private float mWidth_ = 1280f;	//スクリーンの横幅
	private float mHeight_ = 720f;	//スクリーンの高さ
	private float mPixelPerUnit_ = 64f; //比率

}
