/*
 * Drives a native Android progress indicator through a Java object created when first needed,
 * using a static counter so overlapping show requests keep it visible until each one is matched by
 * a stop.
 */
using UnityEngine;
using System.Collections;

public class IndicatorManager : MonoBehaviour
{

	public static int cnt = 0;
	public static AndroidJavaObject indicator = null;
	private static IndicatorManager instance = new IndicatorManager ();
	
	private IndicatorManager ()
	{
		if (indicator == null)
			indicator = new AndroidJavaObject ("com.nordedex.kidscamera.indcator.Indcator");
	}

	public static IndicatorManager getInstcance() {
		if (object.ReferenceEquals (instance, null))
			instance = new IndicatorManager ();
		return instance;
	}

	// インジケータを表示する
	public static IEnumerator ShowIndicator ()
	{
		Debug.Log ("ShowIndicator");
		if (indicator == null)
			indicator = new AndroidJavaObject ("com.nordedex.kidscamera.indcator.Indcator");
		object[] param = new object[]{true};
		indicator.Call ("setEnableIndicator", param);
		cnt++;
		yield return new WaitForSeconds (0f);
	}

	// インジケータを消す
	public static IEnumerator StopIndicator ()
	{
		Debug.Log ("StopIndicator");
		yield return new WaitForSeconds (0f);
		// The indicator is hidden only when the count drops to zero or below, and the count is
		// then clamped back to zero; e.g. two shows followed by one stop leave it shown with cnt
		// at 1.
		cnt--;
		if (cnt <= 0) {
			if (indicator == null)
				indicator = new AndroidJavaObject ("com.nordedex.kidscamera.indcator.Indcator");
			object[] param = new object[]{false};
			indicator.Call ("setEnableIndicator", param);
			cnt = 0;
		}
	}
}
