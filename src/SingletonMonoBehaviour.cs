/*
 * Generic singleton base. Instance finds the first object of type T on demand, and Awake destroys
 * the whole GameObject of any later duplicate. Only the survivor is kept across scene loads and
 * runs doAwakeSingleton_.
 */
using UnityEngine;

public abstract class SingletonMonoBehaviour<T> : MonoBehaviour
	where T : MonoBehaviour {

	//シングルインスタンス
	private static T instance;

	public static T Instance {
		get {
			//インスタンスがおらへん
			if (instance == null) {
				//TがFindObjectOfTypeで引数で渡した型のインスタンスを探して代入
				instance = (T)FindObjectOfType (typeof(T));

				//それでもおらんかったら
				if (instance == null) {
					// This logs but still returns null, so callers must cope with a missing
					// instance.
					Debug.LogError (typeof(T) + " does not exist");
				}
			}
			
			//T型のインスタンスを返す
			return instance;
		}
	}

	//起きた時に一回行う
	protected void Awake() {
		
		//Instanceが自分自身じゃなかったら
		if (this != Instance) {
			//スクリプトをアタッチしているゲームオブジェクトを破棄
			Destroy (gameObject);

			Debug.Log (typeof(T) +
			" is already attached to another GameObject( " + Instance
			.gameObject.name + " ).\n" +
			"So this Component was destroyed.");

			return;
		}
		
		//シーン切り替えでも消されなくなる
		DontDestroyOnLoad (gameObject);
		
		//派生クラスの初期化
		doAwakeSingleton_();
	}

	//初期化
	//Singletonを使用可能にするための記述
	protected abstract void doAwakeSingleton_();
}
