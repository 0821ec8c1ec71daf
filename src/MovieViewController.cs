/*
 * Drives the capture screen of the movie view. A screen capture hides the listed UI objects, the
 * shared ScreenCamera takes the shot, and a white flash panel fades in and back out frame by
 * frame. OnEnable fetches ScreenCamera.Instance into screenCamera, which Update and
 * TakeScreenCapture then use without a null check. Update also hides the album popup and the guide
 * dialog 180 frames after activeTime, which is stamped when the flash ends or the guide is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using MiniJSON;


public class MovieViewController : BImageViewController
{
	public MovieController controller;
	public GameObject GuideDialog;

	protected override void OnEnable()
	{
		// The check uses the camera cached from an earlier enable; the current instance is only
		// fetched further down.
		if (screenCamera != null)
		{
			screenCamera.isTakeScreenShot = false;
		}
		flashPanel.SetActive(false);

		// フェードアウト
		fadeColor.a = 0;
		flashPanel.GetComponent<Image>().color = fadeColor;

		// カメラ取得
		screenCamera = ScreenCamera.Instance;
		screenCamera.objname = screenCamera.name;
	}

	protected override void Update()
	{
		if (screenCamera.isTakeScreenShot)
		{
			// Alpha rises by speed each frame while isFadeIn is false and flips once it passes 1.
			// It then falls until it goes below 0, where the capture flag is cleared and the popup
			// countdown starts.
			fadeColor.a = speed * cnt;
			flashPanel.GetComponent<Image>().color = fadeColor;

			if (isFadeIn)
			{
				if (fadeColor.a < 0.0f)
				{
					screenCamera.isTakeScreenShot = false;
					flashPanel.SetActive(false);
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

		if (GuideDialog.activeSelf && Time.frameCount - activeTime > 180)
		{
			GuideDialog.SetActive(false);
		}
	}

	public override void TakeScreenCapture()
	{
		if(controller) {
		    //キャプチャー開始
		    screenCamera.StartCoroutine(screenCamera.TakeScreenCapture(StartCapture, RestoreCapture, 2));
		}
	}

	public override void StartCapture()
	{
		if(gameObject != null && gameObject.activeSelf) {
			foreach(GameObject obj in photoHideObjects) {
                obj.SetActive(false);
			}
			albumPopup.SetActive(false);
			flashPanel.SetActive(true);
			GuideDialog.SetActive(false);
			isFadeIn = false;
			cnt = 0;
		}
	}
	
	public override void RestoreCapture()
	{
		if(gameObject != null && gameObject.activeSelf) {
			foreach(GameObject obj in photoHideObjects) {
				obj.SetActive(true);
			}
		}

		albumPopup.SetActive(true);
		screenCamera.isTakeScreenShot = false;
	}

	//ダイアログ表示
	public override void ShowDialog(bool active)
	{
		dialogPanel.SetActive(active);
	}

	// ガイドダイアログ表示
	public void ShowGuideDialog(bool active)
	{
		GuideDialog.SetActive(active);
		activeTime = Time.frameCount;
	}

	public override void CameraReset()
	{
		base.CameraReset();
		GuideDialog.SetActive(false);
	}

	public void ShowButtons(bool active)
	{
		foreach (GameObject obj in photoHideObjects) {
            if(obj != null) obj.SetActive(active);
		}
    }
}
