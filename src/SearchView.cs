/*
 * Shows search results and restarts the search. Update waits for the result image's Animator to
 * finish its first pass (normalizedTime above 1), then opens the result view and sets isResult.
 * ResultNext resets the results and shows the search dialog. Update closes that dialog 90 frames
 * later and asks the controller to reset and start a new search. ResultReset is shared by
 * ResultNext and OnDisable.
 */
using UnityEngine;


public class SearchView : MonoBehaviour
{
	public GameObject resultView;
	public AudioSource adoSource;
	private GameObject searchResultImage;
	public GameObject searchDialog;
	public GameObject charaListPopup;
	private Vector3 startPosition;
	private int time;

	public SearchController controller;

	public bool isResult
	{
		get;
		private set;
	}

	private void Start()
	{
		isResult = false;
	}

	private void Update()
	{
		if (searchResultImage != null && searchResultImage.activeSelf)
		{
			Animator searchResultAnimation = searchResultImage.GetComponent<Animator>();

			// 終了後リザルト画面表示
			if (searchResultAnimation.GetCurrentAnimatorStateInfo(0).normalizedTime > 1)
			{
				resultView.SetActive(true);
				isResult = true;
			}
		}

		if (searchDialog.activeSelf && Time.frameCount - time > 90)
		{
			searchDialog.SetActive(false);
			controller.ResetSearch();
			controller.SearchStart();
		}
	}

	void OnDisable()
	{
		ResultReset();
		searchDialog.SetActive(false);
		isResult = false;
	}

	public void SetSearchResultImage(GameObject obj, Vector3 startPos)
	{
		searchResultImage = obj;
		// Keeps a copy of the given position. The character list popup opens at once, before the
		// animation has ended and the result view appears.
		startPosition = new Vector3(startPos.x, startPos.y, startPos.z);
		charaListPopup.SetActive(true);
	}

	public void ResultNext()
	{
		GoogleAnalyticsV3.getInstance().LogEvent(new EventHitBuilder().SetEventCategory("Tap").SetEventAction("/catch/character/more"));

		ResultReset();
		searchDialog.SetActive(true);
		time = Time.frameCount;
		gameObject.SetActive(true);
	}

	public void charaListButtonOnClick()
	{
		GoogleAnalyticsV3.getInstance().LogEvent(new EventHitBuilder().SetEventCategory("Tap").SetEventAction("/catch/character/look"));
		if (adoSource != null) adoSource.Play();
	}

	public void ResultReset()
	{
		controller.ResetSearch();
		resultView.SetActive(false);
		charaListPopup.SetActive(false);
	}
}
