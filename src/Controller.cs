using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vuforia;

/// <summary>
/// The app's main object: alerts and the parental gate, badges and the marker intro, the camera,
/// and the campaign download (language bundle, markers, resource and content bundles, tutorial
/// images, shop list).
/// </summary>
public class Controller : Singleton<Controller>
{
	public delegate void LangCallback();

	public GameObject target;
	public GameObject topView;
	public GameObject errorAlertView;
	public GameObject successAlertView;
	public GameObject parentAlertView;
	public GameObject badgeAlertView;
	public GameObject splashView;
	public VuforiaMarkerManager markerManager;
	public Camera particleCamera;
	public Camera monoCamera;
	public GameObject paintPictView;
	public GameObject searchModeView;
	public GameObject cameraView;
	public GameObject movieView;
	public List<AssetBundleType> assetBundleTypes = new List<AssetBundleType>();

	public bool isLockTracking;
	public bool isTracking;
	public bool isOtherPopupShow;
	public int currentCOSId;
	public int loadCount;
	public List<Texture2D> tutoroalImg = new List<Texture2D>();

	private bool dontActiveMenu;
	private AssetBundle resourceBundle;
	private CopiController copi;
	private List<GameObject> contents = new List<GameObject>();

	private ErrorAlertView.Callback parentOk;
	private ErrorAlertView.Callback parentCancel;
	private Dictionary<string, object> parentParam;
	private ErrorAlertView.ERROR_ALERT_CODE parentCode;

	#region Alerts
	public void showErrorAlert(ErrorAlertView.Callback callback, Dictionary<string, object> param, ErrorAlertView.ERROR_ALERT_CODE code)
	{
		errorAlertView.SetActive(true);
		errorAlertView.GetComponent<ErrorAlertView>().setAlertImage(callback, param, code);
	}

	public void showSuccessAlert(ErrorAlertView.Callback callback, Dictionary<string, object> param, ErrorAlertView.ERROR_ALERT_CODE code)
	{
		successAlertView.SetActive(true);
		successAlertView.GetComponent<ErrorAlertView>().setAlertImage(callback, param, code);
	}

	/// <summary>
	/// The callbacks and param are kept for the OK, retry and cancel buttons of the parental alert.
	/// </summary>
	public void showParentalAlert(ErrorAlertView.Callback okCallback, ErrorAlertView.Callback cancelCallback, Dictionary<string, object> param, ErrorAlertView.ERROR_ALERT_CODE code)
	{
		parentOk = okCallback;
		parentCancel = cancelCallback;
		parentParam = param;
		parentCode = code;
		parentAlertView.SetActive(true);
		parentAlertView.GetComponent<ErrorAlertView>().setAlertImage(okCallback, param, code);
	}

	public void closeErrorAlert()
	{
		errorAlertView.SetActive(false);
	}

	public void closeSuccessAlert()
	{
		successAlertView.SetActive(false);
	}

	/// <summary>
	/// Parental OK button: a right answer closes the alert and runs the OK callback, a wrong one
	/// shows the retry message.
	/// </summary>
	public void ParentalOKCallback()
	{
		ErrorAlertView view = parentAlertView.GetComponent<ErrorAlertView>();
		if (view.checkForm())
		{
			parentAlertView.SetActive(false);
			StartCoroutine(parentOk(parentParam));
		}
		else
		{
			view.setAlertImage(parentOk, parentParam, ErrorAlertView.ERROR_ALERT_CODE.PARENT_CHECK_ERROR);
		}
	}

	/// <summary>
	/// Parental retry button: the alert asks a new question.
	/// </summary>
	public void ParentalRetryCallback()
	{
		parentAlertView.GetComponent<ErrorAlertView>().setAlertImage(parentOk, parentParam, parentCode);
	}

	/// <summary>
	/// Parental cancel button, and the back key on the parental alert.
	/// </summary>
	public void CancelCallback()
	{
		parentAlertView.SetActive(false);
		StartCoroutine(parentCancel(parentParam));
	}

	/// <summary>
	/// Back key on a plain alert acts as its OK button.
	/// </summary>
	public void ErrorCallback()
	{
		GameObject view = errorAlertView.activeSelf ? errorAlertView : successAlertView;
		view.GetComponent<ErrorAlertView>().onClickButton();
	}

	public bool CheckShowAlertView()
	{
		return errorAlertView.activeSelf || successAlertView.activeSelf || parentAlertView.activeSelf || badgeAlertView.activeSelf;
	}
	#endregion

	#region Badge and marker intro
	public void registerBatchComplete(PlayerData.RESULT_CODE result)
	{
		if (result == PlayerData.RESULT_CODE.SUCCESS)
		{
			badgeAlertView.SetActive(true);
			badgeAlertView.GetComponent<BadgeAlertView>().setBadgeImage();
		}
		else
		{
			StartIntro();
		}
	}

	public void hideBadgeAlertView()
	{
		badgeAlertView.SetActive(false);
		StartIntro();
	}

	/// <summary>
	/// The target's opacity intro; BaseTrackableEventHandler shows the content once it has played.
	/// </summary>
	private void StartIntro()
	{
		target.SetActive(true);
		target.GetComponent<Animator>().SetBool("opacity", true);
	}

	public bool isDontActiveMenu()
	{
		return dontActiveMenu;
	}

	public void DontActiveMenu(bool flag)
	{
		dontActiveMenu = flag;
	}
	#endregion

	#region Camera
	public void startCamera(string str)
	{
		Debug.Log("startCamera " + str);
		TrackerManager.Instance.GetTracker<ObjectTracker>().Start();
	}

	public void stopCamera(string str)
	{
		Debug.Log("stopCamera " + str);
		TrackerManager.Instance.GetTracker<ObjectTracker>().Stop();
	}

	/// <summary>
	/// The colouring capture: the screen becomes the texture of the colouring character.
	/// </summary>
	public void Capture()
	{
		Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		tex.Apply();
		foreach (Renderer r in copi.transform.FindChild("COPI_ROOT").GetComponentsInChildren<Renderer>(true))
		{
			r.material.mainTexture = tex;
		}
	}
	#endregion

	#region Loading
	public void setup()
	{
		loadCount = 0;
		StartCoroutine(DownloadAB());
	}

	public AssetBundle getResourceBundle()
	{
		return resourceBundle;
	}

	public IEnumerator DownloadLangAssetBundle(LangCallback callback)
	{
		WWW www = new WWW(Singleton<PlayerData>.Instance.countryAssetBundleUrl);
		yield return www;
		LangPatch.SetAssetBundle(www.assetBundle);
		LangPatch.ReplaceMenuButton();
		LangPatch.ReplaceViewlistStrings();
		LangPatch.ReplaceButtons();
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// Nine steps, loadCount rising once after each: language bundle, markers, resource bundle,
	/// one content bundle per AssetBundleType (four), tutorial images, shop list.
	/// </summary>
	public IEnumerator DownloadAB()
	{
		PlayerData data = Singleton<PlayerData>.Instance;

		if (!LangPatch.HasAssetBundle())
		{
			yield return StartCoroutine(DownloadLangAssetBundle(null));
		}
		loadCount++;

		markerManager.DownloadMarker();
		while (!markerManager.isLoadEnd)
		{
			yield return null;
		}
		loadCount++;

		WWW www = WWW.LoadFromCacheOrDownload(data.getCampainData("sagasu_img_url") as string, (int)(long)data.getCampainData("sagasu_img_version"));
		yield return www;
		resourceBundle = www.assetBundle;
		loadCount++;

		foreach (GameObject content in contents)
		{
			Destroy(content);
		}
		contents.Clear();
		foreach (AssetBundleType type in assetBundleTypes)
		{
			www = WWW.LoadFromCacheOrDownload(data.getCampainData(type.assetName + "_data_url") as string, (int)(long)data.getCampainData(type.assetName + "_data_version"));
			yield return www;
			GameObject content = (GameObject)Instantiate(www.assetBundle.Load(type.assetName));
			contents.Add(content);
			SetContent(type.type, content);
			content.SetActive(false);
			loadCount++;
		}

		List<object> urls = data.getCampainData("tutorial_img_url") as List<object>;
		tutoroalImg.Clear();
		for (int i = 0; i < urls.Count; i++)
		{
			www = new WWW(urls[i] as string);
			yield return www;
			Texture2D tex = new Texture2D(0, 0, TextureFormat.ARGB32, false);
			tex.LoadImage(www.bytes);
			tutoroalImg.Add(tex);
			File.WriteAllBytes(PlayerData.getTutorialPath(i + 1), www.bytes);
		}
		// The tutorial reads files from 1 up to the first missing one.
		File.Delete(PlayerData.getTutorialPath(urls.Count + 1));
		loadCount++;

		bool isShopList = false;
		data.updateShopList((PlayerData.RESULT_CODE result) => isShopList = true);
		while (!isShopList)
		{
			yield return null;
		}
		loadCount++;
	}

	/// <summary>
	/// Adds the mode's controller to the content, sets its cameras and view, initializes it and
	/// gives it to every marker handler of that mode.
	/// </summary>
	private void SetContent(AssetBundleType.AssetType type, GameObject content)
	{
		if (type == AssetBundleType.AssetType.nurie)
		{
			copi = content.AddComponent<CopiController>();
			copi.particleCamera = particleCamera;
			copi.monoCamera = monoCamera;
			copi.copiView = paintPictView;
			copi.Initialize();
			HandOn<CopiTrackableEventHandler>(handler => handler.controller = copi);
		}
		else if (type == AssetBundleType.AssetType.search)
		{
			SearchController search = content.AddComponent<SearchController>();
			search.particleCamera = particleCamera;
			search.monoCamera = monoCamera;
			search.searchView = searchModeView;
			search.Initialize();
			HandOn<SearchTrackableEventHandler>(handler => handler.controller = search);
		}
		else if (type == AssetBundleType.AssetType.photo && Singleton<PlayerData>.Instance.photoType == (int)PlayerData.PHOTO_TYPE.MOVIE)
		{
			MovieController movie = content.AddComponent<MovieController>();
			movie.particleCamera = particleCamera;
			movie.monoCamera = monoCamera;
			movie.movieView = movieView;
			movie.Initialize();
			HandOn<MovieTrackableEventHandler>(handler => handler.controller = movie);
		}
		else if (type == AssetBundleType.AssetType.photo)
		{
			PhotoController photo = content.AddComponent<PhotoController>();
			photo.particleCamera = particleCamera;
			photo.monoCamera = monoCamera;
			photo.photoView = cameraView;
			photo.photoDragSpeed = new Vector2(0.01f, 0.01f);
			photo.Initialize();
			HandOn<PhotoTrackableEventHandler>(handler => handler.controller = photo);
		}
		else
		{
			TrialController trial = content.AddComponent<TrialController>();
			trial.particleCamera = particleCamera;
			trial.monoCamera = monoCamera;
			trial.Initialize();
			HandOn<TrialTrackableEventHandler>(handler => handler.controller = trial);
		}
	}

	/// <summary>
	/// Gives the content to each marker handler of type H.
	/// </summary>
	private void HandOn<H>(System.Action<H> give) where H : BaseTrackableEventHandler
	{
		foreach (TrackableBehaviour tb in TrackerManager.Instance.GetStateManager().GetTrackableBehaviours())
		{
			H handler = tb.GetComponent<H>();
			if (handler) give(handler);
		}
	}

	/// <summary>
	/// Closes the alerts and every view beside the splash, then starts the splash again.
	/// </summary>
	public void ResetApp()
	{
		target.SetActive(false);
		Transform views = splashView.GetComponent<SplashViewController>().TopViewList.transform;
		for (int i = 0; i < views.childCount; i++)
		{
			views.GetChild(i).gameObject.SetActive(false);
		}
		splashView.SetActive(false);
		splashView.SetActive(true);
	}
	#endregion
}
