/*
 * Base screen controller for photo capture. It holds the panel references and the flash-fade state
 * that subclasses drive from their Update. TakeScreenCapture, StartCapture, RestoreCapture,
 * RestoreUI and Update are empty virtual hooks here. OnEnable re-shows the hideable objects, hides
 * the flash panel with a fully transparent color, and caches the ScreenCamera singleton.
 * ShowDialog stamps the current frame so a subclass can hide popups after a delay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BImageViewController : MonoBehaviour
{
	/// <summary>
	/// Frame step counter for the flash fade. A subclass sets alpha to speed times cnt.
	/// </summary>
	protected int cnt;

	protected bool isFadeIn;

	protected bool isFinishedFadeInOut;

	public GameObject flashPanel;

	public GameObject photoFramePanel;

	public GameObject dialogPanel;

	public GameObject framePopup;

	public GameObject albumPopup;

	public GameObject copyright;

	public List<GameObject> photoHideObjects;

	public AudioSource adoSource;

	protected ScreenCamera screenCamera;

	protected int activeTime;

	/// <summary>
	/// White flash color. OnEnable resets its alpha to 0 before it is applied to the flash panel.
	/// </summary>
	protected Color fadeColor = new Color(1f, 1f, 1f, 0f);

	/// <summary>
	/// Alpha change per counted frame. At 0.2 the flash climbs past 1 in about six steps.
	/// </summary>
	protected float speed = 0.2f;

	private void Start()
	{
	}

	protected virtual void OnEnable()
	{
		foreach (GameObject photoHideObject in this.photoHideObjects)
		{
			if (photoHideObject == null)
			{
				continue;
			}
			photoHideObject.SetActive(true);
		}
		// The singleton is only fetched further down. On the first enable this check sees no
		// camera, so the flag is cleared only from the second enable on.
		if (this.screenCamera != null)
		{
			this.screenCamera.isTakeScreenShot = false;
		}
		this.flashPanel.SetActive(false);
		this.fadeColor.a = 0f;
		this.flashPanel.GetComponent<Image>().color = this.fadeColor;
		this.screenCamera = Singleton<ScreenCamera>.Instance;
		// The camera's objname is set to its own GameObject name.
		this.screenCamera.objname = this.screenCamera.name;
	}

	protected virtual void Update()
	{
	}

	public virtual void TakeScreenCapture()
	{
	}

	public virtual void CameraReset()
	{
		if (this.photoFramePanel != null)
		{
			this.photoFramePanel.SetActive(false);
		}
		if (this.dialogPanel != null)
		{
			this.dialogPanel.SetActive(false);
		}
		if (this.framePopup != null)
		{
			this.framePopup.SetActive(false);
		}
		if (this.albumPopup != null)
		{
			this.albumPopup.SetActive(false);
		}
	}

	public void ChangePhotoFrameHidden()
	{
		// Toggles the panel, then logs an analytics event only when the toggle made it visible.
		this.photoFramePanel.SetActive(!this.photoFramePanel.activeSelf);
		if (this.photoFramePanel.activeSelf)
		{
			GoogleAnalyticsV3.getInstance().LogEvent((new EventHitBuilder()).SetEventCategory("Display").SetEventAction("/photo/character/frame"));
		}
	}

	public virtual void ShowDialog(bool active)
	{
		this.dialogPanel.SetActive(active);
		// framePopup is optional and follows the dialog's visibility when it is set.
		if (this.framePopup)
		{
			this.framePopup.SetActive(active);
		}
		// Frame stamp that subclasses compare against Time.frameCount to auto-hide popups.
		this.activeTime = Time.frameCount;
	}

	protected virtual void RestoreUI()
	{
	}

	public virtual void StartCapture()
	{
	}

	public virtual void RestoreCapture()
	{
	}

	public virtual void ImagePickerOpen()
	{
		GoogleAnalyticsV3.getInstance().LogScreen("/photo/character/album");
		ImagePicker.ImagePickerOpen();
	}
}
