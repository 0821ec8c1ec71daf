/*
 * Controls the top menu screen. OpenCloseMenu switches the menu Animator between its idle and open
 * states: opening stops the AR camera and shows a background, and closing restarts the camera and
 * shows the tracking marker after a delay. The Call methods load a localized page into the shared
 * web view and move to it through ViewSelector. CallStore shows a parental alert whose callbacks
 * stamp t, and Update clears isDialogOpen 0.25 s later. Coroutines are started and stopped by
 * name, so a pending marker or background delay can be cancelled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PlayerPrefs = PreviewLabs.PlayerPrefs;
using Vuforia;
using MiniJSON;

public class TopMenuListViewController : MonoBehaviour
{
	public RectTransform menuList;
	public RectTransform webView;
	public RectTransform soundActiveButton;
	public GameObject marker;
	public GameObject Background;

	bool _isOpen;

	
	public bool isOpen {
		get {
			return _isOpen;
		}
		private set {
			_isOpen = value;
		}
	}
	
	private Animator menuListAnimator;
	[SerializeField]
	private GameObject ChaListBtn;

	float t;

	private bool isSound = true;

	private bool isDialogOpen;

	private VuforiaBehaviour vuforiaBeh;

	public Controller controller;

	private VuforiaBehaviour vb
	{
		get
		{
			// The lookup repeats on each access until an ARCamera object with the component is
			// found; after that the cached reference is used.
			if (vuforiaBeh == null)
			{
				GameObject g = GameObject.Find("ARCamera");
				if (g)
				{
					vuforiaBeh = g.GetComponent<VuforiaBehaviour>();
				}
			}
			return vuforiaBeh;
		}
	}
	
	void Start()
	{
		controller = Singleton<Controller>.Instance;
		GetComponent<Animator>().Play ("OpenedIdle");
		menuListAnimator = menuList.GetComponent<Animator>();
		isSound = (PlayerPrefs.HasKey("sound_volume") && PlayerPrefs.GetFloat("sound_volume") == 1.0f);
		setCharaListButton();
	}
	
	void OnEnable()
	{
		GoogleAnalyticsV3.getInstance().LogScreen("/top/");

		setCharaListButton();
		GetComponent<Animator>().Play ("OpenedIdle");

		// OnEnable runs before Start, so on the first enable menuListAnimator is still unset.
		// isOpen starts false, which keeps this branch from running then.
		if(isOpen) {
			menuListAnimator.Play ("opendMenu");
			marker.SetActive(false);
            Singleton<Controller>.Instance.isLockTracking = false;
		}
		else if(vb && VuforiaRuntimeUtilities.IsVuforiaEnabled()) {
			StartCoroutine("markerActive");
		}

		isDialogOpen = false;
	}

	IEnumerator markerActive()
	{
		// This 0.4 s wait is cancelled by StopCoroutine("markerActive") if the menu opens or the
		// camera stops first.
		yield return new WaitForSeconds(0.4f);
		marker.SetActive(true);
		Singleton<Controller>.Instance.isLockTracking = true;
	}

	IEnumerator backgroundActive()
	{
		yield return new WaitForSeconds(0.5f);
		Background.SetActive(true);
	}
	
	void OnDisable()
	{

	}

	void Update()
	{
		// t is 0 when no store dialog answer is pending. The reset also waits until the menu is
		// open.
		if(t != 0 && UnityEngine.Time.time - t > 0.25f && isOpen)
		{
			isDialogOpen = false;
			t = 0;
		}
	}

	private void setCharaListButton()
	{
		if (ChaListBtn)
    	{
			// The app data value must be a boxed long for this unboxing cast to work, and only a
			// value of 1 enables the button.
			bool flag = (((int)(long)Singleton<PlayerData>.Instance.getAppData("search_btn_flg")) == 1);
    		ChaListBtn.GetComponent<Button>().enabled = ( flag );
			Text text = ChaListBtn.transform.FindChild("Text").gameObject.GetComponent<Text>();
			Color color = (!flag) ? new Color(0.8f,0.8f,0.8f) : new Color(1.0f,0.0f,0.0f);
			text.color = color;

			GameObject r = ChaListBtn.transform.FindChild("gardenor_r").gameObject;
			GameObject g = ChaListBtn.transform.FindChild("gardenor_g").gameObject;
			if(flag)
			{
				r.SetActive(true);
				g.SetActive(false);
				LangPatch.CharaListEnable();
			}
			else
			{
				r.SetActive(false);
				g.SetActive(true);
				LangPatch.CharaListDisable();
			}
    	}
	}

	public void OpenCloseMenu()
	{
		AnimatorStateInfo currentInfo = menuListAnimator.GetCurrentAnimatorStateInfo(0);

        // isMoving blocks taps while a view transition runs. Both state branches below leave it
        // set; only an unrecognised state releases it here.
        if (ViewSelector.isMoving)
        {
            return;
        }
        Debug.Log("OpenCloseMenu" + ViewSelector.isMoving);
        ViewSelector.isMoving = true;

		if( currentInfo.IsName("opendMenu"))
		{
            controller.startCamera(string.Empty);
            CloseMenu();
			StartCoroutine("markerActive");
			StopCoroutine("backgroundActive");
			Background.SetActive(false);
			GoogleAnalyticsV3.getInstance().LogEvent(new EventHitBuilder().SetEventCategory("Tap").SetEventAction("/menu/"));
		}
		else if(currentInfo.IsName("IdleMenu")) 
		{
			menuList.gameObject.SetActive(true);
			menuListAnimator.SetBool("Close", false);
			menuListAnimator.SetTrigger("Open");
			isOpen = true;
            controller.stopCamera(string.Empty);
            marker.SetActive(false);
			// The background appears 0.5 s later, and any pending marker reveal is cancelled so
			// the marker stays hidden while the menu is open.
			StartCoroutine("backgroundActive");
			StopCoroutine("markerActive");
            Singleton<Controller>.Instance.isLockTracking = false;
		}
        else
        {
            ViewSelector.isMoving = false;
        }
	}

	public void startCamera()
	{
		// Acts only when this view is inactive or the menu is closed, so an open menu keeps the
		// camera stopped.
		if(!gameObject.activeSelf || menuListAnimator.GetCurrentAnimatorStateInfo (0).IsName("IdleMenu")) {
			gameObject.SetActive(true);
			controller.DontActiveMenu(false);
			controller.startCamera(string.Empty);
			StartCoroutine("markerActive");
      	}
	}

	public void stopCamera()
	{
		controller.stopCamera(string.Empty);
        marker.SetActive(false);
        StopCoroutine("markerActive");
	}

	public void CloseMenu()
	{
		// May be called before Start has cached the Animator; isOpen is cleared either way.
		if(menuListAnimator != null)
		{
			menuListAnimator.SetBool("Open", false);
			menuListAnimator.SetTrigger("Close");
		}
		isOpen = false;
	}
	
	public void CallPrivacyPolicy()
	{
		LangPatch.ReplaceContentWebViewTitle(LangPatch.eViewTitle.PrivacyPolicy);
		GoogleAnalyticsV3.getInstance().LogScreen("/privacypolicy/");
		callWebView(ApiManager.API_URL.PRIVACYPOLICY, "プライバシーポリシー");
	}

	public void CallLisence()
	{
		LangPatch.ReplaceContentWebViewTitle(LangPatch.eViewTitle.LicenseInformation);
		GoogleAnalyticsV3.getInstance().LogScreen("/licencer/");
		callWebView(ApiManager.API_URL.LICENSE, "ライセンス情報");
	}

	public void CallFAQ()
	{
		LangPatch.ReplaceContentWebViewTitle(LangPatch.eViewTitle.FAQ);
		GoogleAnalyticsV3.getInstance().LogScreen("/faq/");
		callWebView(ApiManager.API_URL.QA, "よくあるご質問");
	}

	public void CallTeam()
	{
		LangPatch.ReplaceContentWebViewTitle(LangPatch.eViewTitle.TermsOfUsage);
		GoogleAnalyticsV3.getInstance().LogScreen("/userpolicy/");
		callWebView(ApiManager.API_URL.TERM, "ご利用規約");
	}

	public void CallUsage()
	{
		LangPatch.ReplaceContentWebViewTitle(LangPatch.eViewTitle.HowToPlay);
		// The usage page also stops the camera and hides the marker, which the other pages do not
		// do.
		stopCamera();
		GoogleAnalyticsV3.getInstance().LogScreen("/play/");
		callWebView(ApiManager.API_URL.USAGE, "あそびかた");
	}

	public void CallStore()
	{
		GameObject UiCanvas = GameObject.Find("UICamera").gameObject;
		// A second alert is refused while the parental alert view is up, or while Update has not
		// yet cleared a previous answer.
		if (!UiCanvas.transform.FindChild("ViewList/ParentAlertView").gameObject.activeSelf && !isDialogOpen)
		{
			LangPatch.ReplaceAlertStrings(LangPatch.eAlertMsg.OPEN_BROWER);
			isDialogOpen = true;
			Singleton<Controller>.Instance.showParentalAlert(openUrl, cancel, null, ErrorAlertView.ERROR_ALERT_CODE.OPEN_BROWER);
		}
	}

	private void callWebView(ApiManager.API_URL url, string title) {
		LangPatch.ReplaceAlertStrings(LangPatch.eAlertMsg.OPEN_MAIL);
		webView.GetComponent<ContentWebViewController>().url = Singleton<ApiManager>.Instance.getUrl(url);

		Transform tNavBar = webView.FindChild("ReturnNavBar");
		Text text = tNavBar.FindChild("Title").GetComponent<Text>();
		text.text = title;
		GameObject next = webView.gameObject;
		GetComponent<ViewSelector>().onClickButtonNextView(next);
	}

	private IEnumerator openUrl(Dictionary<string, object> param)
	{
		Application.OpenURL(Singleton<ApiManager>.Instance.getUrl(ApiManager.API_URL.NORDEDEX_STORE));
		// Both callbacks stamp t, so Update allows the store alert again 0.25 s after an answer.
		t = UnityEngine.Time.time;
		yield return null;
	}

	private IEnumerator cancel(Dictionary<string, object> param)
	{
		t = UnityEngine.Time.time;
		yield return null;
	}
}
