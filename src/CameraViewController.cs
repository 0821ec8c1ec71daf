/*
 * Camera screen that drives a white flash around a screenshot. TakeScreenCapture either asks the
 * PhotoController for a pose first, or starts ScreenCamera's capture coroutine right away.
 * StartCapture and RestoreCapture are passed to that coroutine as callbacks: the first hides UI
 * and starts the flash, the second restores UI. Update animates the flash and starts the deferred
 * capture once posing is done. It also auto-hides the album and dialog popups 180 frames after
 * activeTime.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraViewController : BImageViewController
{
	public bool isPose;

	public PhotoController controller;

	protected override void Update()
	{
		// Runs while a capture is in progress or the flash has not finished. Alpha rises in speed
		// steps until it exceeds 1, then falls until it drops below 0. The flash then hides and
		// activeTime is stamped, which restarts the 180-frame popup timers.
		if (this.screenCamera.isTakeScreenShot || !this.isFinishedFadeInOut)
		{
			this.fadeColor.a = this.speed * this.cnt;
			this.flashPanel.GetComponent<Image>().color = this.fadeColor;
			UnityEngine.Debug.Log(string.Concat(new object[] { "isFadeIn=", this.isFadeIn, ",fadeColor.a =", this.fadeColor.a }));
			if (!this.isFadeIn)
			{
				if (this.fadeColor.a > 1f)
				{
					this.isFadeIn = true;
				}
				this.cnt++;
			}
			else
			{
				if (this.fadeColor.a < 0f)
				{
					this.isFinishedFadeInOut = true;
					this.flashPanel.SetActive(false);
					this.activeTime = Time.frameCount;
				}
				this.cnt--;
			}
		}
		// The comparison holds only when both flags are true. A pose was requested and the
		// controller now reports the shot, so the capture starts once and isPose is cleared.
		if (this.controller.isTakeScreenShot == this.isPose && this.isPose)
		{
			this.screenCamera.StartCoroutine(this.screenCamera.TakeScreenCapture(this.StartCapture, this.RestoreCapture, 0));
			this.isPose = false;
		}
		// The album popup closes once 180 frames have passed since activeTime, or at once if the
		// frame popup is showing.
		if (this.albumPopup.activeSelf && (Time.frameCount - this.activeTime > 180 || this.framePopup.activeSelf))
		{
			UnityEngine.Debug.Log("count...: album set to deactive");
			this.albumPopup.SetActive(false);
		}
		if (this.dialogPanel.activeSelf && Time.frameCount - this.activeTime > 180)
		{
			this.framePopup.SetActive(false);
			this.dialogPanel.SetActive(false);
		}
	}

	public override void TakeScreenCapture()
	{
		if (this.controller)
		{
			GameObject charaObj = this.controller.getCharaObj();
			// With a visible character and no capture running, the character poses first and
			// Update starts the capture later. Otherwise the shutter sound plays and the capture
			// starts now.
			if (charaObj && charaObj.activeSelf && !this.screenCamera.isTakeScreenShot)
			{
				this.isPose = true;
				this.controller.TakeShotPose();
			}
			else
			{
				if (this.adoSource)
				{
					this.adoSource.Play();
				}
				this.screenCamera.StartCoroutine(this.screenCamera.TakeScreenCapture(this.StartCapture, this.RestoreCapture, 0));
			}
		}
	}

	/// <summary>
	/// Called by ScreenCamera before the shot. It hides UI and album, shows the flash panel, and
	/// resets the fade so Update runs it from alpha 0.
	/// </summary>
	public override void StartCapture()
	{
		UnityEngine.Debug.Log("Update: begin");
		foreach (GameObject photoHideObject in this.photoHideObjects)
		{
			photoHideObject.SetActive(false);
		}
		UnityEngine.Debug.Log("taking screen capture: album set to deactive");
		this.albumPopup.SetActive(false);
		this.flashPanel.SetActive(true);
		this.isFadeIn = false;
		this.isFinishedFadeInOut = false;
		this.cnt = 0;
	}

	public override void RestoreCapture()
	{
		UnityEngine.Debug.Log("Update: restore");
		foreach (GameObject photoHideObject in this.photoHideObjects)
		{
			photoHideObject.SetActive(true);
		}
		// Clearing the flag lets Update stop the flash once its fade-out ends, and allows a new
		// capture.
		this.screenCamera.isTakeScreenShot = false;
		UnityEngine.Debug.Log("finish taking screen capture: album set to active");
		this.albumPopup.SetActive(true);
	}

	/// <summary>
	/// Hides the base method with the same behaviour. Calls through a BImageViewController
	/// reference still reach the base version.
	/// </summary>
	public new void ChangePhotoFrameHidden()
	{
		this.photoFramePanel.SetActive(!this.photoFramePanel.activeSelf);
		if (this.photoFramePanel.activeSelf)
		{
			GoogleAnalyticsV3.getInstance().LogEvent((new EventHitBuilder()).SetEventCategory("Display").SetEventAction("/photo/character/frame"));
		}
	}

	public void oScaleChange(float f)
	{
		this.controller.CharaScaleChange(f);
	}

	public void ScaleAdd()
	{
		this.controller.CharaAddScale();
	}

	public void ScaleSub()
	{
		this.controller.CharaSubScale();
	}
}
