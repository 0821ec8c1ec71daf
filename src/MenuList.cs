/*
 * Animation event target: it logs and clears ViewSelector.isMoving so view changes can proceed
 * again.
 */
using UnityEngine;

public class MenuList : MonoBehaviour {

	public void triggerAnimEnd(){
		Debug.Log ("animend");
		ViewSelector.isMoving = false;
	}
}
