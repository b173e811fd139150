/*
 * Sets up one level button and loads its level when clicked. setName fills the button's Name and
 * State labels from save data. A click reads the level name back from a Text object and hands it
 * to DevLevelSelectSeq.loadLevel.
 */
using UnityEngine;
using UnityEngine.UI;

//レベル選択画面
public class DevLevelButton : MonoBehaviour {
	
	//引数に名前を入れればそれをレベルとして格納するメソッド
	public void setName(string levelName) {
		//レベル名を表示
		transform.Find ("Name").GetComponent<Text> ().text = levelName;
		//レベルの状態を表示
		transform.Find ("State").GetComponent<Text> ().text = "( " + SaveDataMgr.Instance.getLevelState (levelName) + " )";
	}
	
	//レベルボタンクリック時の処理を監視するメソッド
	public void onClickLevelButton(GameObject textObj) {
		//テキストコンポーネントからレベル名を取得して
		string levelName = textObj.GetComponent<Text> ().text;

		
		//ログ出力、押したボタンのレベル情報表示かな
		Debug.Log ("OnClickLevelButton( " + levelName + " )");
		
		//LevelSelectSeqオブジェクトからDevLevelSelectSeqスクリプトを参照する
		//nullチェックしてレベルを読み込む
		DevLevelSelectSeq seq = GameObject.Find ("LevelSelectSeq").GetComponent<DevLevelSelectSeq> ();
		// The level loads only if the LevelSelectSeq object carries a DevLevelSelectSeq.
		if (seq != null) {
			//選択したレベルを読み込む
			seq.loadLevel (levelName);
		}
	}
}
