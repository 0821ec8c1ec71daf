// Stand-ins for the app's service plug-ins: the analytics tracker (each hit is
// logged), the device clipboard (UniClipboard), the photo album
// picker (ImagePicker) and the push registration component (GcmEvents).
using System;
using UnityEngine;

public class EventHitBuilder
{
	public string category, action, label;
	public long value;
	public EventHitBuilder SetEventCategory(string s) { category = s; return this; }
	public EventHitBuilder SetEventAction(string s) { action = s; return this; }
	public EventHitBuilder SetEventLabel(string s) { label = s; return this; }
}

public class GoogleAnalyticsV3
{
	static readonly GoogleAnalyticsV3 instance = new GoogleAnalyticsV3();
	public static GoogleAnalyticsV3 getInstance() { return instance; }
	public void LogScreen(string title) { Debug.Log("Analytics screen: " + title); }
	public void LogEvent(EventHitBuilder b) { Debug.Log("Analytics event: " + b.category + " / " + b.action + " / " + b.label + " / " + b.value); }
}

public static class UniClipboard
{
	public static string value;
}

public static class ImagePicker
{
	public static int OpenCount;
	public static void ImagePickerOpen()
	{
		OpenCount++;
		Debug.Log("ImagePicker: album opened");
	}
}

// Push plug-in component: the push service is not rebuilt; Start hands out a new registration id.
public class GcmEvents : MonoBehaviour
{
	public string m_regid;
	void Start()
	{
		m_regid = Guid.NewGuid().ToString("N");
		Debug.Log("Push registration id: " + m_regid);
	}
}
