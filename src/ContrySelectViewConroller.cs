/*
 * Country selection screen. done stores the chosen domain, shows an indicator, and after a short
 * delay refreshes the API and fetches country data for that domain. Success downloads the language
 * asset bundle, and its completion sets isDone. Update then opens CountryConfView and deactivates
 * this view. On Android, back closes the dropdown if it is open and quits the app otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class ContrySelectViewConroller : MonoBehaviour
{
	public GameObject TopViewList;

	public Camera cam;

	private bool loadFlag;

	private bool isDataLoadMove;

	private bool isDone;

	private bool isLoading;

	private bool isClick;

	private string[] cList = new string[] { "cn", "tw", "hk", "kr" };

	public TutorialPupupViewController t;

	[SerializeField]
	private GameObject dropDown;

	private void OnEnable()
	{
		this.loadFlag = false;
		this.isDataLoadMove = false;
		this.isDone = false;
		this.isLoading = false;
		this.isClick = false;
	}

	 void Start ()
    {
	
	}

	private void Update()
	{
		if (this.isDone)
		{
			// isDone is only set from the download callback, so this switch happens after the
			// language bundle is ready.
			this.TopViewList.transform.FindChild("CountryConfView").gameObject.SetActive(true);
			UnityEngine.Debug.Log(string.Concat("nextView: ", this.isDataLoadMove));
			PlayerPrefs.Flush();
			this.TopViewList.SetActive(true);
			base.gameObject.SetActive(false);
		}
		if (Application.platform == RuntimePlatform.Android)
		{
			if (Input.GetKeyUp(KeyCode.Home) || Input.GetKeyUp(KeyCode.Escape))
			{
				if (this.dropDown.activeSelf)
				{
					this.dropDown.SetActive(false);
				}
				else
				{
					Application.Quit();
				}
			}
		}
	}

	public void done(int index)
	{
		// isClick accepts only the first tap until the country fetch fails or the view is enabled
		// again.
		if (!this.isClick)
		{
			base.StartCoroutine(IndicatorManager.ShowIndicator());
			this.isClick = true;
			// The index maps into cList, so 0 stores "cn" and 3 stores "kr". Indices outside 0–3
			// throw.
			PlayerPrefs.SetString("domain", this.cList[index]);
			PlayerPrefs.Flush();
			base.StartCoroutine(this.doneenable());
		}
	}

	private IEnumerator doneenable()
	{
		// The half-second delay comes before the API refresh and fetch. The fetch reads the domain
		// back from the saved preferences.
		yield return new WaitForSeconds(0.5f);
		Singleton<ApiManager>.Instance.Refresh();
		Singleton<PlayerData>.Instance.getCountryData((PlayerData.RESULT_CODE result) => {
			if (result == PlayerData.RESULT_CODE.SUCCESS)
			{
				base.StartCoroutine(Singleton<Controller>.Instance.DownloadLangAssetBundle(() => this.isDone = true));
			}
			else
			{
				// A failed fetch stops the indicator and re-enables taps.
				base.StartCoroutine(IndicatorManager.StopIndicator());
				this.isClick = false;
			}
		}, PlayerPrefs.GetString("domain"));
		yield return new WaitForSeconds(0f);
	}

	public void ShowPopup()
	{
		this.dropDown.SetActive(!this.dropDown.activeSelf);
	}
}
