/*
 * Builds a paged tutorial popup each time the object is enabled, then steps through the pages with
 * animations. OnEnable clears old pages and creates one page per image: from the Controller's
 * image list while the "first" key is unset, otherwise from numbered files on disk. It then calls
 * nextPage to show the first page. nextPage advances index and starts the previous page's "touch"
 * animation, and Update waits for that animation to end before showing only the current page.
 * Running past the last page or pressing the Android back or menu key hides the popup and shows
 * topView.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialPupupViewController : MonoBehaviour {
	public GameObject topView;
	public GameObject closeButton;
	public GameObject pageView;
	public RuntimeAnimatorController inAnim;
	public RuntimeAnimatorController nextAnim;
	public List<Transform> particle = new List<Transform>();
	private int index;
	private int max;
	private RectTransform pageList;
	public List<Texture2D> tutoroalImg = new List<Texture2D>();
	private bool isTouch;
	private int mx = 20;
	private bool isPageClosed;
	public AudioSource source;

	// Use this for initialization
	void Start () {
	}

	void OnEnable () {
		isPageClosed = false;
		Singleton<Controller>.Instance.startCamera(string.Empty);
		// PageList's children are the pages in order, and index is read as a child position in it.
		pageList = this.GetComponent<RectTransform>().FindChild("PageList").GetComponent<RectTransform>();
		if(pageList.childCount != 0){
			for(int i=0;i<pageList.childCount;i++){
				GameObject obj = pageList.GetChild(i).gameObject;
				GameObject.Destroy(obj);
			}
		}
		// Destroy takes effect only at the end of the frame, so detaching the old pages now keeps
		// childCount below counting only the new ones.
		pageList.DetachChildren();
		tutoroalImg = Singleton<Controller>.Instance.tutoroalImg;

		// With no "first" key the images come from the Controller. The key is set further down, so
		// every later enable reads page files instead.
		if (!PreviewLabs.PlayerPrefs.HasKey("first"))
		{
			for(int i=0;i<tutoroalImg.Count;i++){
				GameObject ePage = Instantiate(pageView) as GameObject;
				ePage.transform.SetParent(pageList);
				// Only the first page gets the entry animation; every later page gets the
				// transition animation.
				ePage.GetComponent<Animator>().runtimeAnimatorController = (i == 0 ? inAnim : nextAnim);
				
				RectTransform tp = ePage.GetComponent<RectTransform>();
				tp.localScale = new Vector3(1f,1f,1f);
				tp.localPosition = new Vector3(0f,0f,0f);
				// A width delta of zero makes the page as wide as its anchor span, while its
				// height is kept.
				tp.sizeDelta = new Vector2(0, tp.sizeDelta.y);
				ePage.transform.FindChild("nextButton").GetComponent<Button>().onClick.AddListener(() => {
					nextPage();
				});
				Texture2D tex = tutoroalImg[i];
				ePage.GetComponent<Image>().sprite = Sprite.Create(tex,new Rect(0,0,tex.width,tex.height), Vector2.zero);
				ePage.SetActive(false);
			}
		}else{

			// There is no loop condition, so pages stop at the first missing file. For example, if
			// files 1 and 2 exist and 3 does not, there are two pages even if file 4 exists.
			for(int i=0;;i++){
				String TutorialPath = PlayerData.getTutorialPath(i+1);

				if(System.IO.File.Exists(TutorialPath)){

					GameObject ePage = Instantiate(pageView) as GameObject;
					ePage.transform.SetParent(pageList);
					ePage.GetComponent<Animator>().runtimeAnimatorController = (i == 0 ? inAnim : nextAnim);

					RectTransform tp = ePage.GetComponent<RectTransform>();
					tp.localScale = new Vector3(1f,1f,1f);
					tp.localPosition = new Vector3(0f,0f,0f);
					tp.sizeDelta = new Vector2(0, tp.sizeDelta.y);
					ePage.transform.FindChild("nextButton").GetComponent<Button>().onClick.AddListener(() => {
						nextPage();
					});

					FileStream nfileStream = new FileStream( TutorialPath, FileMode.Open);
					BinaryReader nbReader = new BinaryReader( nfileStream );
					byte[] nBytes = nbReader.ReadBytes( (int) nbReader.BaseStream.Length );
					nbReader.Close();
					// LoadImage replaces the 0x0 size with the image's own size. Apply then
					// uploads mipmaps and makes the pixels no longer readable.
					Texture2D nTexture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
					nTexture.LoadImage(nBytes);
					nTexture.Apply(true, true);
					ePage.GetComponent<Image>().sprite = Sprite.Create(nTexture,new Rect(0,0,nTexture.width,nTexture.height), Vector2.zero);
					ePage.SetActive(false);
				}else{
					break;
				}
				

			}

		}

		max = pageList.childCount;
		// Starting at -1 lets the nextPage call below move to page 0, which is shown directly
		// without a transition.
		index = -1;
		PreviewLabs.PlayerPrefs.SetInt("first",1);
		PreviewLabs.PlayerPrefs.Flush();
		nextPage();
	}

	void OnDisable(){
		if(Singleton<Controller>.Instance != null){
			Singleton<Controller>.Instance.isLockTracking = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(isTouch){
			// isTouch is only set when index is not 0, so index-1 is a valid page here.
			Animator prevPageAnim = pageList.GetChild(index-1).GetComponent<Animator>();

			// A normalizedTime above 1 means the previous page's current state has played through
			// once.
			if(prevPageAnim.GetCurrentAnimatorStateInfo(0).normalizedTime > 1f ){
				for(int i=0;i<max;i++){
					bool onOff = (pageList.GetChild(i) == pageList.GetChild(index) );
					pageList.GetChild(i).gameObject.SetActive(onOff);
				}
				isTouch = false;
				// Turning the particle off and on restarts it. index%3 cycles through three
				// entries, so page index 4 uses particle[1], and particle needs at least three
				// items.
				particle[index%3].gameObject.SetActive(false);
				particle[index%3].gameObject.SetActive(true);
			
			}		
		}

		// The flag is set after this check, so a back-key close runs on the following frame.
		if(isPageClosed){
			ClosePage();
		}

		if(Application.platform == RuntimePlatform.Android){
			if(Input.GetKeyUp(KeyCode.Menu) || Input.GetKeyUp(KeyCode.Escape)){
				isPageClosed = true;
			}
		}

	}
	
	public void ClosePage () {
		if(source != null){
			source.Play();
		}
		this.gameObject.SetActive(false);
		topView.SetActive(true);
		Singleton<Controller>.Instance.isLockTracking = true;
	}
	
	public void nextPage () {
		
		// Taps are ignored while a page transition is still waiting to finish.
		if(isTouch){
			return;
		}
		index ++;
		if(source != null){
			source.Play();
		}
		// Stepping past the last page closes the popup the same way ClosePage does, with the click
		// sound already played above.
		if( index > max-1){
			this.gameObject.SetActive(false);
			topView.SetActive(true);
			Singleton<Controller>.Instance.isLockTracking = true;
			return;
		}
		// Screen names are 1-based, so index 0 logs "/tuto/T1".
		int ct = index+1;
		GoogleAnalyticsV3.getInstance().LogScreen("/tuto/T"+ct);	
		if(index != 0){
			Animator prevPageAnim = pageList.GetChild(index-1).GetComponent<Animator>();
			prevPageAnim.SetBool("touch",true);
			isTouch = true;
		}else{
			pageList.GetChild(index).gameObject.SetActive(true);
		}
		
	}
}
