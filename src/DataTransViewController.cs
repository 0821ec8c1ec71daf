/*
 * Shows the data migration notes in the shared WebViewController while this view is open. Awake
 * takes the singleton web view and hides it. OnEnable sets its URL and margins and marks it as
 * wanted. Update activates it only once the Animator reaches OpenedIdle, and hides it when
 * ViewClose plays. OnDisable hides the web view and deactivates any child whose name contains
 * Popup.
 */
using UnityEngine;

public class DataTransViewController : MonoBehaviour 
{
    public WebViewController webView;
    public UnityEngine.UI.Image webViewPanel;

    private bool isActiveWebView = false;

    void Awake()
    {

        this.webView = Singleton<WebViewController>.Instance;
		this.webView.gameObject.SetActive (false);
    }

    void OnEnable()
    {
        EnableWebView();
    }

    void OnDisable()
    {
        DisableWebView();

        // Children with Popup in their name are turned off, so they stay inactive the next time
        // this view opens.
        for (int i = 0; i < this.transform.childCount; ++i)
        {
            if (this.transform.GetChild(i).name.IndexOf("Popup") != -1)
            {
                this.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    public void DisableWebView()
    {
        if (this.webView != null)
        {
            this.webView.gameObject.SetActive(false);
        }

        this.isActiveWebView = false;
    }

    public void EnableWebView()
    {
        if (this.webView != null)
        {
            this.webView.GetComponent<WebViewController>().url = Singleton<ApiManager>.Instance.getUrl(ApiManager.API_URL.DATA_MIGRATION_NOTE);
            // Margins are passed to setMargin in left, right, top, bottom order, as the local
            // names give them.
            int mLeft = 50;
            int mRight = 150;
            int mTop = 50;
            int mBottom = 400;
            
			this.webView.setMargin(mLeft, mRight, mTop, mBottom);
        }
        this.isActiveWebView = true;
    }




    void Update()
    {
        if (this.isActiveWebView)
        {
            // Waiting for the OpenedIdle state keeps the web view hidden while the opening
            // animation plays.
            if (!this.webView.gameObject.activeSelf)
            {
                AnimatorStateInfo animatorInfo = this.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
                if (animatorInfo.IsName("OpenedIdle") && this.webView != null)
                {
                    this.webView.gameObject.SetActive(true);
                }
            }
            else
            {

                // Once the close animation starts, the web view is hidden and isActiveWebView is
                // cleared, so Update stops checking until EnableWebView runs again.
                if (this.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("ViewClose") && this.webView != null)
                {
                    this.DisableWebView();
                }
            }

        }

    }

    public void CloseWebView()
    {
        if (this.webView != null)
        {
            this.webView.closeWebView();
        }
    }
}
