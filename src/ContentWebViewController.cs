/*
 * Embeds the shared WebViewController inside an animated panel, with 50-pixel margins and a
 * configurable top margin. The web view is shown with the current url only once the panel's
 * animator reaches OpenedIdle, and hidden again at ViewClose or when this component is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContentWebViewController : MonoBehaviour 
{
	public WebViewController webView;
	public Image webViewPanel;
	public bool isFAQ = false;
	public int top = 0;

	public string url = "http://www.google.co.jp";

	bool loading = true;

	private void Awake()
	{
		webView = Singleton<WebViewController>.Instance;
	}

	void OnEnable()
	{
		// Awake may have run before the singleton existed, so the lookup is retried here.
		if (webView == null) {
			webView = Singleton<WebViewController>.Instance;
		}

		if (null != webView)
		{
			// Stays hidden until Update sees the opening animation finish.
			webView.gameObject.SetActive(false);
			int left = 50;
			int right = 50;
			int bottom = 50;
			webView.setMargin(left, top, right, bottom);
		}
	}

	void OnDisable()
	{
		if (null != webView)
		{
			webView.gameObject.SetActive(false);
			Handheld.StopActivityIndicator();
		}
	}

	// Update is called once per frame
	void Update () 
	{

		// The state is read from layer 0 of this object's Animator.
		if(!webView.gameObject.activeSelf)
		{
			AnimatorStateInfo info = GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
			if( info.IsName("OpenedIdle")  && null!=webView)
			{
				webView.url = url;
				print("script was enabled"+url);
				webView.gameObject.SetActive(true );
			}	
		}
		else
		{
			if(GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("ViewClose") && null!=webView)
			{
				webView.gameObject.SetActive(false );
			}


		}

	}
	public void CloseWebView()
	{
		if(webView!=null)
		{
			webView.closeWebView();
		}
	}
}
