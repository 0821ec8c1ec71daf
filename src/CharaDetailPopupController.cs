/*
 * Popup showing a character's large image, name image and scrollable text image, all loaded by
 * index from the Controller's resource bundle. SetIndex marks another popup as shown and waits for
 * PlayerData's asset-bundle check before loading. If the check reports a new campaign, it shows an
 * alert instead. OnDisable clears the sprites and the popup flag. On Android, Home or Escape makes
 * the next Update deactivate the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class CharaDetailPopupController : MonoBehaviour 
{
	private bool isPageClosed = false;

	public Image charaImage;
	public Image charaNameImage;
	public GameObject charaDetailImage;
	private int charaIndex;

	private const string BasePath = "Image/charactor_image/";

	// Use this for initialization
	void Start () 
	{
		if (charaImage.sprite != null)
		{
			charaImage.sprite = null;
		}
		if (charaNameImage.sprite != null)
		{
			charaNameImage.sprite = null;
		}

	}

	void OnEnable()
	{
		isPageClosed = false;
	}

	void OnDisable()
	{
		if (charaImage.sprite != null)
		{
			charaImage.sprite = null;
		}
		if (charaNameImage.sprite != null)
		{
			charaNameImage.sprite = null;
		}
		// Releases the flag that SetIndex set, so the Controller sees no other popup open.
		Singleton<Controller>.Instance.isOtherPopupShow = false;
	}

	public void SetIndex(int index)
	{
		Singleton<Controller>.Instance.isOtherPopupShow = true;
		Singleton<PlayerData>.Instance.checkAssetBundle(delegate(bool result) {
			// A true result means a new campaign is available. The alert offers the API retry, and
			// nothing is loaded.
			if(result) {
				Singleton<Controller>.Instance.showSuccessAlert(Singleton<ApiManager>.Instance.RetryRequest, null, ErrorAlertView.ERROR_ALERT_CODE.NEW_CAMPAIGN );
				return;
			}
			charaIndex = index;
			// Index 0 loads nothing and leaves the previous images in place.
			if (charaIndex != 0) {
				GoogleAnalyticsV3.getInstance().LogScreen("/character/detail/" + charaIndex);
			// Asset names use a two-digit index, so index 3 loads "chara_l_03".
			Texture2D texture = Singleton<Controller>.Instance.getResourceBundle().Load("chara_l_" + string.Format("{0:00}", charaIndex)) as Texture2D;
					
				charaImage.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);

				texture = Singleton<Controller>.Instance.getResourceBundle().Load("name_detail_" + string.Format("{0:00}", charaIndex)) as Texture2D;
				charaNameImage.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);

				texture = Singleton<Controller>.Instance.getResourceBundle().Load("text" + string.Format("{0:00}", charaIndex)) as Texture2D;

				GameObject TextObj = null;
				Image charaTextImage = null;
				// The text image child is created on the first call and found by name on later
				// calls, so repeated SetIndex calls reuse one object.
				if(charaDetailImage.transform.FindChild("CharaTextImg") == null)
				{
					TextObj = new GameObject();
					TextObj.transform.SetParent(charaDetailImage.transform);
					charaTextImage = TextObj.AddComponent<Image>();
					TextObj.name = "CharaTextImg";
				}
				else
				{
					TextObj = charaDetailImage.transform.FindChild("CharaTextImg").gameObject;
					charaTextImage = TextObj.GetComponent<Image>();
				}
				charaTextImage.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);
				// The new image becomes the ScrollRect content, so the text scrolls inside
				// charaDetailImage.
				charaDetailImage.GetComponent<ScrollRect>().content = charaTextImage.rectTransform;

				charaTextImage.rectTransform.localScale = new Vector3(1f, 1f, 1f);
				charaTextImage.rectTransform.localPosition = new Vector3(0f, 0f, 0f);
				// A pivot y of 1 anchors the image by its top edge, so scrolling starts at the top
				// of the text.
				charaTextImage.rectTransform.pivot = new Vector2(charaTextImage.rectTransform.pivot.x, 1f);
				// Width matches the viewport, and height keeps the texture's aspect ratio. A
				// 300×1200 texture in a 600-wide view becomes 600×2400.
				charaTextImage.rectTransform.sizeDelta = new Vector2(charaDetailImage.GetComponent<RectTransform>().rect.width, texture.height * (charaDetailImage.GetComponent<RectTransform>().rect.width / texture.width));
			}
		});
	}

	// Update is called once per frame
	void Update () 
	{
		if(isPageClosed)
		{
			gameObject.SetActive (false);
		}
		if (Application.platform == RuntimePlatform.Android)
		{
			if (Input.GetKeyUp (KeyCode.Home) || Input.GetKeyUp (KeyCode.Escape))
			{
				isPageClosed = true;
			}			
		}
	}
}
