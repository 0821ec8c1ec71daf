/*
 * Confirmation step after a country is chosen. done sets isDone, and Update then starts Load once,
 * with isLoading as the guard. Load runs PlayerData.appStart, which reports back through appStart.
 * On success, Loading clears the tutorial images, deletes the "first" key and the cache, then sets
 * loadFlag. The next Update records "isBegining", swaps TutorialPupupView for DataLoadView, and
 * deactivates this view. cancel returns to CountrySelectView.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class ContryConfViewController : MonoBehaviour
{
	public GameObject TopViewList;

	public Camera cam;

	private bool loadFlag;

	private bool isDataLoadMove;

	private bool isDone;

	private bool isLoading;

	private string[] cList = new string[] { "cn", "tw", "hk", "kr" };

	public TutorialPupupViewController t;

	private IEnumerator Loading()
	{
        UnityEngine.Debug.Log("Loading: ");
        yield return null;

        this.t.tutoroalImg.RemoveRange(0, this.t.tutoroalImg.Count);
        this.t.tutoroalImg.Clear();

        PlayerPrefs.DeleteKey("first");
        PlayerPrefs.Flush();
        Caching.CleanCache();
        this.loadFlag = true;
        UnityEngine.Debug.Log(string.Concat("loadFlag: ", this.loadFlag));
	}

	private void appStart(PlayerData.START_RESULT_CODE code)
	{
		switch (code)
		{
			case PlayerData.START_RESULT_CODE.SUCCESS:
			{
				// Loading yields one frame before clearing, so the cleanup runs on a later frame
				// than the callback.
				base.StartCoroutine(this.Loading());
				break;
			}
			case PlayerData.START_RESULT_CODE.ERROR_NETWORK:
			{
				// Resetting both flags means Update does nothing until done is pressed again.
				Handheld.StopActivityIndicator();
				this.isDone = false;
				this.isLoading = false;
				break;
			}
			case PlayerData.START_RESULT_CODE.ERROR_ACCOUNT_LOCK:
			{
				// An account lock wipes every stored preference and the asset cache before
				// retrying.
				PlayerPrefs.DeleteAll();
				Caching.CleanCache();
				base.StartCoroutine(this.Load());
				break;
			}
			case PlayerData.START_RESULT_CODE.ERROR_OTHER:
			{
				// A general error retries without limit. A network error stops the indicator and
				// waits for done to be pressed again.
				base.StartCoroutine(this.Load());
				break;
			}
			case PlayerData.START_RESULT_CODE.ERROR_APP_VERUP:
			{
				// Shows a new-app alert whose action opens the store page and then restarts the
				// startup.
				Singleton<Controller>.Instance.showSuccessAlert(this.OpenStoreUrl, null, ErrorAlertView.ERROR_ALERT_CODE.NEW_APP);
				break;
			}
		}
	}

	private IEnumerator OpenStoreUrl(Dictionary<string, object> param)
	{
		Application.OpenURL(Singleton<PlayerData>.Instance.getAppData("android_app_url") as string);
		yield return base.StartCoroutine(this.Load());
	}

	private IEnumerator Load()
	{
		base.StartCoroutine(Singleton<PlayerData>.Instance.appStart(this.appStart));
		// The zero wait only yields a frame. Load does not wait for appStart to finish, and the
		// result arrives through the callback.
		yield return new WaitForSeconds(0f);
	}

	private void OnEnable()
	{
		// Each enable stops any running indicator and resets all flags, so the flow starts fresh.
		base.StartCoroutine(IndicatorManager.StopIndicator());
		this.loadFlag = false;
		this.isDataLoadMove = false;
		this.isDone = false;
		this.isLoading = false;
		base.gameObject.layer = 0;
	}

	 void Start ()
    {
	
	}

	private void Update()
	{
		if (this.loadFlag)
		{
			// Runs in the same frame as the view switch and deactivation, so it happens once per
			// successful load.
			PlayerPrefs.SetInt("isBegining", 1);
			PlayerPrefs.Flush();
			this.TopViewList.transform.FindChild("TutorialPupupView").gameObject.SetActive(false);
			this.TopViewList.transform.FindChild("DataLoadView").gameObject.SetActive(true);
			UnityEngine.Debug.Log(string.Concat("nextView: ", this.isDataLoadMove));
			base.gameObject.SetActive(false);
		}
		else if (this.isDone && !this.isLoading)
		{
			this.isLoading = true;
			base.StartCoroutine(this.Load());
		}
		if (Application.platform == RuntimePlatform.Android)
		{
			if (Input.GetKeyUp(KeyCode.Home) || Input.GetKeyUp(KeyCode.Escape))
			{
				this.cancel();
			}
		}
	}

	public void done()
	{
		// Further taps are ignored until a network error clears isDone.
		if (!this.isDone)
		{
			this.isDone = true;
		}
	}

	public void cancel()
	{
		this.TopViewList.transform.FindChild("CountrySelectView").gameObject.SetActive(true);
		UnityEngine.Debug.Log(string.Concat("nextView: ", this.isDataLoadMove));
		base.gameObject.SetActive(false);
	}
}
