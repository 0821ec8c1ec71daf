using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;

public class GetCharaListViewController : MonoBehaviour 
{

    [SerializeField]
    private GameObject copyright;
    [SerializeField]
    private GameObject bunner;
    [SerializeField]
    private GameObject text;
    [SerializeField]
    private GetCharListGrid charListGrid;
    string bunnerUrl = string.Empty;
    string sendUrl   = string.Empty;

    private float t = 0;
    private bool  isOpen = false;

    /// <summary>
    /// True only when the campaign banner image URL is non-empty; ShowObj uses it to decide whether
    /// the banner appears.
    /// </summary>
    private bool isBunnerActive;

    private bool isStart;
	// Use this for initialization
	void OnEnable () 
	{
        // Cleared so that the objects are shown again once the grid finishes loading during this
        // opening.
        isStart = false;

        t = 0;
        isOpen = false;

        Texture2D copyrightTexture = Singleton<Controller>.Instance.getResourceBundle().Load("copyright") as Texture2D;

        // The sprite covers the whole texture, with its pivot at the bottom-left corner.
        copyright.GetComponent<Image>().sprite = Sprite.Create( copyrightTexture, new Rect (0, 0, copyrightTexture.width, copyrightTexture.height), Vector2.zero);
        

        // The URL only decides whether a banner exists; the picture itself comes from the local
        // file read by GetBunnerImage.
        this.bunnerUrl = Singleton<PlayerData>.Instance.hasCampainData("collection_bnr_img_url") ? (string)Singleton<PlayerData>.Instance.getCampainData("collection_bnr_img_url") : string.Empty;

        if (this.bunnerUrl == null || this.bunnerUrl.Equals(string.Empty))
        {
            this.isBunnerActive = false;
        }
        else
        {
            Debug.Log("bunnerUrl :" + this.bunnerUrl);
            this.isBunnerActive = true;

            this.sendUrl = Singleton<PlayerData>.Instance.hasCampainData("collection_bnr_link_url") ? (string)Singleton<PlayerData>.Instance.getCampainData("collection_bnr_link_url") : string.Empty;
            if (this.sendUrl != null && !this.sendUrl.Equals(string.Empty))
            {
                Debug.Log("sendUrl :" + this.sendUrl);
                Button button = bunner.GetComponent<Button>();
                if (button == null)
                {
                    button = bunner.AddComponent<Button>();
                }
                // The listener of an earlier enable is removed, so each tap runs it once.
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => { 
                    GameObject uiCamera = GameObject.Find("UICamera").gameObject;
                    // The tap is ignored while the parental alert is showing or the isOpen lock is
                    // held.
                    if (!uiCamera.transform.FindChild("ViewList/ParentAlertView").gameObject.activeSelf && !isOpen)
                    {
                        isOpen = true;
                        Singleton<Controller>.Instance.showParentalAlert(this.openUrl, this.cancel, null, ErrorAlertView.ERROR_ALERT_CODE.OPEN_BROWER);
                    }
                });
            }
            //バナー画像取得
            this.GetBunnerImage();

        }

        // All three start hidden here and are shown by ShowObj once the grid has loaded.
        copyright.SetActive(false);
        bunner.SetActive(false);
        text.SetActive(false); 

	}

    IEnumerator openUrl(Dictionary<string, object> param)
    {
        Application.OpenURL(this.sendUrl);
        t = Time.time;
        yield return null;
    }
    IEnumerator cancel(Dictionary<string, object> param)
    {
        t = Time.time;
        yield return null;
    }

    void GetBunnerImage()
    {
        string path = PlayerData.getBunnerPath(Singleton<PlayerData>.Instance.CampaignId);
        // The whole file is read into memory. The texture starts at size zero, and LoadImage
        // resizes it to the decoded image.
        FileStream fs = new FileStream(path, FileMode.Open);
        BinaryReader br = new BinaryReader(fs);

        byte[] buf = br.ReadBytes((int)br.BaseStream.Length);
        br.Close();

        Texture2D tex = new Texture2D(0, 0, TextureFormat.RGBA32, false);
        tex.LoadImage(buf);
        // Apply(true, true) updates the mipmaps and makes the texture no longer readable from
        // script.
        tex.Apply(true, true);

        this.bunner.GetComponent<Image>().sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
    }


	
	// Update is called once per frame
	void Update () {
        // Example: cancel at Time.time 5.0 sets t, and the first frame after 5.25 clears isOpen,
        // so the banner can be tapped again.
        if (t != 0 && (Time.time - t > 0.25f) && isOpen)
        {
            isOpen = false;
            t = 0;
        }
        // isStart lets ShowObj start only once per enable, on the first frame the grid reports it
        // has loaded.
        if (!isStart && this.charListGrid.isLoadEnd)
        {
            isStart = true;
            StartCoroutine(ShowObj());
        }
	}

    IEnumerator ShowObj()
    {
        this.copyright.SetActive(true);
        this.bunner.SetActive(this.isBunnerActive); 
        this.text.SetActive(true); 
        yield return null;
    }
}
