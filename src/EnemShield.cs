/*
 * Plays the shield-break sound when spawned; deleteShield removes the object.
 */
using UnityEngine;

public class EnemShield : MonoBehaviour {

	// Use this for initialization
	void Start () {
		SoundMgr.Instance.playSE (Common.Const.SE.EnemShieldBreak);
	}
	
	public void deleteShield(){
		Destroy (this.gameObject);
	}
}
