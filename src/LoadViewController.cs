/*
 * Shows download progress and a campaign image while the Controller loads, then hands over to
 * topView. OnEnable resets the counters, starts reading the campaign image, sets nine as the
 * expected count and calls Controller.setup. Update turns Controller.loadCount into a percentage
 * and a shrinking progress bar. After loading ends, it waits a number of frames, then saves the
 * campaign id and switches views.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LoadViewController : MonoBehaviour 
{
	public Image campaignImage;
	public Image proggress;
	public Text persec;
	public GameObject topView;

    int maxCount = 0;
    int currentCount = 0;

    float progressMin = 0;

    public int nextTime = 30;

    public bool loadingEnd = false;

    float sizeDeltaX = 0;

    public TutorialPupupViewController t;

    void OnEnable()
    {
        GoogleAnalyticsV3.getInstance().LogScreen("/dl/");
        this.maxCount = 0;
        this.currentCount = 0;
        this.nextTime = 30;
        this.loadingEnd = false;
        this.progressMin = 0;

        StartCoroutine(this.GetFirstImage());
		// Update divides loadCount by this value, so loading counts as nine steps.
		this.maxCount = 9;

        // The bar's starting width is kept both to shrink from and to restore when the view
        // closes.
        sizeDeltaX = progressMin = this.proggress.rectTransform.sizeDelta.x;
		this.persec.text = string.Format("{0}%", 0);

        Singleton<Controller>.Instance.setup();
    }

    void OnDisable()
    {
        if (this.campaignImage.sprite != null)
        {
            // The texture and the sprite were both created at runtime in GetFirstImage, so both
            // are destroyed here.
            Destroy(this.campaignImage.sprite.texture);
            Destroy(this.campaignImage.sprite);
        }
        this.campaignImage.sprite = null;
    }

    private IEnumerator GetFirstImage()
    {
        string pathName = PlayerData.getCampainImagePath();

        // Polls every frame until the image file exists; if the file never appears, the coroutine
        // keeps waiting.
        while (!System.IO.File.Exists(pathName))
        {
            yield return new WaitForSeconds(0);
        }

        System.IO.FileStream fs = new System.IO.FileStream(pathName, System.IO.FileMode.Open);
        System.IO.BinaryReader br = new System.IO.BinaryReader(fs);
        byte[] buf = br.ReadBytes((int)br.BaseStream.Length);
        br.Close();

        Texture2D tex = new Texture2D(0, 0, TextureFormat.RGBA32, false);
        tex.LoadImage(buf);
        tex.Apply(true, true);


        this.campaignImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);

    }

    void Update()
    {
        int count = Singleton<Controller>.Instance.loadCount;

        if (this.loadingEnd == true)
        {
            // nextTime counts frames, not seconds: starting from 30, it drops below zero on the
            // 31st frame after loading ends.
            nextTime -= 1;

            if (nextTime < 0)
            {
				PreviewLabs.PlayerPrefs.SetInt("campaign_id", Singleton<PlayerData>.Instance.CampaignId);
				PreviewLabs.PlayerPrefs.Flush();
                this.topView.SetActive(true);
                this.gameObject.SetActive(false);
                this.proggress.rectTransform.sizeDelta = new Vector2(this.sizeDeltaX, proggress.rectTransform.sizeDelta.y);
            }
        }
        else if (this.currentCount != count)
        {
            // Example: a loadCount of 3 out of 9 gives per 0.333, the text 33%, and a bar two
            // thirds of its starting width.
            float per = ((float)count / maxCount);

            Debug.Log("per" + per);
            this.persec.text = string.Format("{0}%", (int)(per * 100));
            this.proggress.rectTransform.sizeDelta = new Vector2(progressMin - progressMin * per, proggress.rectTransform.sizeDelta.y);

            // Reaching or passing nine ends loading. currentCount stops later frames from
            // recomputing until the count changes.
            if (this.maxCount <= count)
            {
                this.loadingEnd = true;
            }
            this.currentCount = count;
        }
    }

}
