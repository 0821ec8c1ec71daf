/*
 * Tracks how many of four renderers are visible: each instance stores its visibility in slot
 * current of a static array shared by all instances, and CheckRenderCount counts the true slots.
 */
using UnityEngine;


public class CheckRender : MonoBehaviour
{
    const string MAIN_CAMERA_TAG_NAME = "MonoCamera";

	private bool curIsRenderd = false;

	public int current = 0;
	static bool[] isRendered = {false, false, false, false};

	void OnBecameVisible()
	{
		if (isRendered.Length > current) {
			isRendered [current] = true;
		}
	}

	void OnBecameInvisible()
	{
		if (isRendered.Length > current) {
			isRendered [current] = false;
		}
	}

	public static int CheckRenderCount() {
		int ret = 0;
		foreach (bool r in isRendered) {
			if (r)
				ret += 1;
		}
		return ret;
	}
}
