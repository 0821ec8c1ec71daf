/*
 * Plays the splash animation while app start-up runs, then hands over to one of three top views.
 * Update waits for two flags: endFlag, set when the splash Animator passes the end of its clip,
 * and loadFlag, set when Loading finishes. Load fetches country data and then runs
 * PlayerData.appStart, whose result code decides what follows. On first launch (no isBegining
 * key), loading is skipped and the country selection view opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;
using UnityEngine.UI;
using MiniJSON;


public class SplashViewController : MonoBehaviour
{
	public GameObject TopViewList;
	public Camera cam;
	private Animator		anim;
	private bool			endFlag;
	private bool			loadFlag;
	private bool			isDataLoadMove;
	private bool			isBegining;

	public TutorialPupupViewController t;

	private void OnEnable()
	{
		// Reset clears isBegining, so it must run before the first-launch check below sets it
		// again.
		Reset();
		StartCoroutine(playSound());

        Singleton<Controller>.Instance.isLockTracking = false;

		if (!PlayerPrefs.HasKey("isBegining")) 
		{
			isBegining = true;
            Caching.CleanCache();
		}
	}

	private void OnDisable()
	{

	}

	public void Reset()
	{
		cam.clearFlags = CameraClearFlags.Color;
		cam.backgroundColor = Color.white;
		endFlag 	= false;
		loadFlag 	= false;
		isDataLoadMove = false;
		isBegining = false;
		anim 	= GetComponentInChildren<Animator>();
	}

	[SerializeField]
	private AudioSource audioSource;

	private IEnumerator playSound()
	{
		// イン終わりのタイミングでタッチを受け付けるので若干遅らせる（0.5秒）
		yield return new WaitForSeconds(0.5f);
		// 起動音再生
		if (audioSource)
		{
			audioSource.Play();
		}
	}

	private IEnumerator Loading()
	{
		t.tutoroalImg.RemoveRange(0, t.tutoroalImg.Count);
		t.tutoroalImg.Clear();
		// campaign_Id が保存してあるのと違う場合リソースキャッシュを削除する
		if(Singleton<PlayerData>.Instance.CampaignId != PlayerPrefs.GetInt("campaign_id", 0))
		{
			// Reached when the campaign id differs from the stored one (0 when none is stored). In
			// that case the user is sent to the data load view instead of bundles being downloaded
			// here.
			PlayerPrefs.DeleteKey("first");
			PlayerPrefs.Flush();
			isDataLoadMove = true;
			Caching.CleanCache();
		}
		else
		{
            yield return StartCoroutine(Singleton<Controller>.Instance.DownloadAB());
		}
		loadFlag = true;
	}

	private void appStart(PlayerData.START_RESULT_CODE code)
	{
		switch (code)
		{
			case PlayerData.START_RESULT_CODE.SUCCESS:
				{
					StartCoroutine(Loading());
					break;
				}
			// A network error only stops the activity indicator. loadFlag stays false, so the
			// splash stays on screen.
			case PlayerData.START_RESULT_CODE.ERROR_NETWORK:
				{
					// エラー
					Handheld.StopActivityIndicator();
					break;
				}
			case PlayerData.START_RESULT_CODE.ERROR_ACCOUNT_LOCK:
				{
					PlayerPrefs.DeleteAll();
					Caching.CleanCache();
					StartCoroutine(Load());

					break;
				}
			// Starts the whole start-up sequence again.
			case PlayerData.START_RESULT_CODE.ERROR_OTHER:
				{
					// エラー
					StartCoroutine(Load());

					break;
				}
			case PlayerData.START_RESULT_CODE.ERROR_APP_VERUP:
				{
					// 新アプリへのアップデートボタン押した時のコールバック
					Singleton<Controller>.Instance.showSuccessAlert(OpenStoreUrl, null, ErrorAlertView.ERROR_ALERT_CODE.NEW_APP);
					break;
				}
		}
	}

	private IEnumerator OpenStoreUrl(Dictionary<string, object> param)
	{
		// アプリのアップデート画面へ行く
		Application.OpenURL( Singleton<PlayerData>.Instance.getAppData("android_app_url") as string );

		// 起動時と同様の処理
		yield return StartCoroutine(Load());
	}

	private IEnumerator Load()
	{
		Singleton<PlayerData>.Instance.getCountryData((PlayerData.RESULT_CODE result) => {
			if(result == PlayerData.RESULT_CODE.SUCCESS) {
                // The language bundle download starts only when the country request succeeds, and
                // Load does not wait for it.
                StartCoroutine(Singleton<Controller>.Instance.DownloadLangAssetBundle(null));
			}
		}, PlayerPrefs.GetString("domain"));
		yield return StartCoroutine(Singleton<PlayerData>.Instance.appStart(appStart));
		yield return new WaitForSeconds(0f);
	}
	
	private void Update()
	{
		if (endFlag && loadFlag)
		{
			if (isBegining) 
			{
				// First launch goes to country selection, a changed campaign goes to the data load
				// view, and everything else goes to the tutorial popup.
				TopViewList.transform.FindChild("CountrySelectView").gameObject.SetActive(true);
				TopViewList.transform.FindChild("TutorialPupupView").gameObject.SetActive(false);
				TopViewList.transform.FindChild("DataLoadView").gameObject.SetActive (false);
			}
			else if (isDataLoadMove)
			{
				TopViewList.transform.FindChild("CountrySelectView").gameObject.SetActive(false);
				TopViewList.transform.FindChild("TutorialPupupView").gameObject.SetActive(false);
				TopViewList.transform.FindChild("DataLoadView").gameObject.SetActive(true);
			}
			else 
			{
				TopViewList.transform.FindChild("CountrySelectView").gameObject.SetActive(false);
				TopViewList.transform.FindChild("TutorialPupupView").gameObject.SetActive(true);
				TopViewList.transform.FindChild("DataLoadView").gameObject.SetActive(false);
			}
			Debug.Log("nextView: " +  isDataLoadMove);
			TopViewList.SetActive(true);
			this.gameObject.SetActive(false);
			cam.clearFlags = CameraClearFlags.SolidColor;
		}
		else if (anim && !endFlag)
		{
			// 終了判別
			if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 1)
			{
				endFlag = true;
				// Loading starts only now, after the animation has ended. A first launch skips
				// loading and sets loadFlag, so the next frame moves on.
				if (!loadFlag && !isBegining) // 読み込み終わって無かったら
				{
					StartCoroutine(Load());
				}
				else // 読み込み終わってたらフラグ立てて次へ
				{
					loadFlag = true;
				}
			}
		}
	}

	/// <summary>
	/// Waits one frame and then quits; its signature matches the alert callback shape used by
	/// OpenStoreUrl.
	/// </summary>
	private IEnumerator exitApp(Dictionary<string, object> param)
	{
		yield return null;
		Application.Quit();
	}
}
