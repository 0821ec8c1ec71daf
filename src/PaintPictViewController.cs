/*
 * Runs the photo screen's shutter flow. photoButtonClick marks a shot and plays the shutter sound,
 * and TakeScreenCapture asks the shared ScreenCamera to capture, with StartCapture and
 * RestoreCapture as callbacks. Update animates a white flash panel while the camera's
 * isTakeScreenShot flag is set. StartCapture hides the buttons and popups so they stay out of the
 * image, and RestoreCapture brings them back and clears isShooting. The album popup and the touch
 * dialog close themselves 180 frames after activeTime.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Vuforia;


public class PaintPictViewController : MonoBehaviour
{
	public GameObject alubmButton;
	public GameObject shotButton;
	public GameObject flashPanel;
	public GameObject dialogPanel;
	public GameObject dialogTouchPanel;
	public GameObject albumPopup;
	public GameObject copyright;
	public AudioSource adoSource;

	public bool isShooting;

	public List<GameObject> photoHideObjects;

	private int cnt;
	private bool isFadeIn;
	private ScreenCamera		screenCamera;
	private int activeTime;
	private Color fadeColor = new Color (1, 1, 1, 0);
	private float speed = 0.2f;

	private void Start()
	{
	}

	void OnEnable()
	{
		alubmButton.SetActive(true);
		shotButton.SetActive(true);
		if(screenCamera != null)
		{
			screenCamera.isTakeScreenShot = false;
		}

		// フェードアウト
		fadeColor.a = 0;
		flashPanel.GetComponent<Image>().color = fadeColor;
		flashPanel.SetActive(false);

		// カメラ取得
		screenCamera 	= ScreenCamera.Instance;
        screenCamera.objname = screenCamera.name;
	}

	private void Update()
	{
		if (screenCamera.isTakeScreenShot)
		{
			// With speed 0.2, alpha goes 0, 0.2, 0.4 and so on, and the first value above 1 (cnt
			// 6) switches to the fade-in branch. cnt then counts down until alpha drops below 0 at
			// cnt -1, which ends the flash and starts the popup timer.
			fadeColor.a = speed * cnt;
			flashPanel.GetComponent<Image>().color = fadeColor;

			if (isFadeIn)
			{
				if (fadeColor.a < 0.0f)
				{
					screenCamera.isTakeScreenShot = false;
					flashPanel.SetActive(false);
					dialogTouchPanel.SetActive(false);
					activeTime = Time.frameCount;
				}
				cnt--;
			}
			else
			{
				if (fadeColor.a > 1.0f)
				{
					isFadeIn = true;
				}
				cnt++;
			}
		}
		if (albumPopup.activeSelf && Time.frameCount - activeTime > 180)
		{
			albumPopup.SetActive(false);
		}

		if (dialogTouchPanel.activeSelf && Time.frameCount - activeTime > 180)
		{
			dialogTouchPanel.SetActive(false);
		}
	}

	public void TakeScreenCapture()
	{
		// キャプチャー開始
		screenCamera.StartCoroutine(screenCamera.TakeScreenCapture (StartCapture, RestoreCapture, 0));
	}
	
	public void StartCapture()
	{
		if(gameObject != null && gameObject.activeSelf) {
			if (dialogTouchPanel.activeSelf)
			{
				dialogTouchPanel.SetActive(false);
			}
			albumPopup.SetActive(false);
			alubmButton.SetActive(false);
			shotButton.SetActive(false);
			flashPanel.SetActive(true);
			isFadeIn = false;
		}
	}
	
	public void RestoreCapture()
	{
		if(gameObject != null && gameObject.activeSelf) {
			isShooting = false;
			alubmButton.SetActive(true);
            shotButton.SetActive(true);
            albumPopup.SetActive(true);
		}
	}

	private void OnDisable()
	{

	}

	//ダイアログ表示
	public void ShowDialog(bool active)
	{
		dialogPanel.SetActive(active);
	}

	// タッチダイアログ表示
	public void ShowTouchDialog(bool active)
	{
		dialogTouchPanel.SetActive(active);
		// Stamping activeTime starts the 180-frame countdown after which Update hides the touch
		// dialog again.
		activeTime = Time.frameCount;
	}

	public void photoButtonClick()
	{
		isShooting = true;
		if (adoSource)
		{
			// シャッター音
			adoSource.Play();
		}
	}

	private void RestoreUI()
	{
		alubmButton.SetActive(true);
		shotButton.SetActive(true);
	}

	public void ImagePickerOpen()
	{
		GoogleAnalyticsV3.getInstance().LogScreen("/photo/character/album");
		ImagePicker.ImagePickerOpen();
	}
}
