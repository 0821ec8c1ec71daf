// Stand-in for the native web view plug-in's WebViewController: when its GameObject becomes
// active (or url is set while it is active) it loads url through WWW and keeps the page text in
// pageText, as the web view would show it.
using UnityEngine;

public class WebViewController : MonoBehaviour
{
	string _url;
	public string pageText;
	public int marginTop;

	public string url
	{
		get { return _url; }
		set { _url = value; if (gameObject.activeInHierarchy) Load(); }
	}

	void OnEnable() { Load(); }

	void Load()
	{
		if (string.IsNullOrEmpty(_url)) { pageText = null; return; }
		using (WWW www = new WWW(_url))
		{
			pageText = www.text;
			Debug.Log("WebView loaded " + _url + (www.error != null ? " (" + www.error + ")" : ""));
		}
	}

	public void setMargin(int left, int top, int right, int bottom)
	{
		marginTop = top;
	}

	public void closeWebView()
	{
		pageText = null;
		Debug.Log("WebView closed");
	}
}
