/*
 * Shows a badge image read from the file path that PlayerData supplies, and closes through the
 * Controller singleton. On Android, Home or Escape sets a flag, and every later Update asks the
 * Controller to hide the view until OnEnable clears the flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class BadgeAlertView : MonoBehaviour
{
	[SerializeField]private Image badgeImage;
	private bool 					isPageClosed = false;

	void Start ()
	{
	
	}

	void Update ()
	{
		if(isPageClosed)
		{
			this.hideBadgeAlertView();
		}
		if (Application.platform == RuntimePlatform.Android)
		{
			if (Input.GetKeyUp (KeyCode.Home) || Input.GetKeyUp (KeyCode.Escape))
			{
				isPageClosed = true;
			}			
		}
	}

	void OnEnable()
	{
		isPageClosed = false;
		Animator anim = GetComponentInChildren<Animator> ();
		if (anim)
		{
			anim.Play("tutorial_in");
		}
	}

	public void setBadgeImage()
	{
		string path = PlayerData.getBadgeAlertPath(); 
		byte[] data = File.ReadAllBytes(path);
		// The 0×0 size is a placeholder. LoadImage resizes the texture to the decoded image, and
		// the sprite rect is built from that size.
		Texture2D badgeTexture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
		badgeTexture.LoadImage(data);
		badgeImage.sprite = Sprite.Create(badgeTexture, new Rect(0f, 0f, badgeTexture.width, badgeTexture.height), Vector2.zero);
	}

	public void hideBadgeAlertView()
	{
		Singleton<Controller>.Instance.hideBadgeAlertView ();
	}
}
