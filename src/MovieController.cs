/*
 * Runs a character movie shown over a marker. It plays a countdown animation, then a marker-wait
 * animation, then effects, and then the character appears after a delay. Dialogs, buttons and
 * camera reset go through the MovieViewController on movieView. Initialize must run first: it
 * looks up every child object the other methods use and links the view back to this controller.
 * Update moves through the animation stages each frame and records resumeTime while the finished
 * movie is on screen, and MovieStart uses that time to skip the countdown on a quick restart.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class MovieController : MonoBehaviour {
	
	/// <summary>
	/// Seconds after the last recorded frame within which MovieStart goes straight back to the
	/// character instead of replaying the intro and countdown.
	/// </summary>
	private static float RESUME_TIME = 5f;

	private GameObject charaObj;	
	private GameObject markerWaitObj;
	private GameObject handPictObj;
	private GameObject bombParticlObj;
	private GameObject exprobeObj;
	private GameObject markerBorderObj;
	private GameObject countDownObject;
	private GameObject countDownLastObject;

	public Vector2 photoDragSpeed = Vector2.zero;
	
	private Camera _particleCamera;
	public Camera particleCamera{
		get {return _particleCamera;}
		set {_particleCamera =value;}
	}
	
	private Camera _monoCamera;
	public Camera monoCamera{
		get {return _monoCamera;}
		set {_monoCamera =value;}
	}
	
	private GameObject _movieView;
	public GameObject movieView{
		get {return _movieView;}
		set {_movieView =value;}
	}
	
	/// <summary>
	/// Time.time of the last Update frame in which the character was shown with the countdown and
	/// dialog done; it stays 0 until then, so the first MovieStart always takes the full path.
	/// </summary>
	private float resumeTime;
	private bool changeFlag;
	private float f;

	/// <summary>
	/// True while the intro dialog is pending; it keeps resumeTime from being recorded until
	/// showCntDown clears it.
	/// </summary>
	private bool showDialog = true;
	
	public GameObject getCharaObj() {
		return charaObj;
	}
	
	//撮影スタート
	public bool _isTakeScreenShot;
	public bool isTakeScreenShot {
		get { return _isTakeScreenShot; }
		set { _isTakeScreenShot = value; }
	}

	private Vector3 charaPos;

	private void Awake() {
	}

	public void Initialize() {
		GameObject topObj = this.gameObject;
		GameObject tmpObj = null;

		// The movie object is moved under movieView and made the first sibling, so later siblings
		// draw over it; it starts hidden.
		tmpObj = topObj.transform.FindChild("MMEL_PICT").FindChild("PICT_movie").gameObject;
		tmpObj.transform.parent = movieView.transform;
		tmpObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
		tmpObj.GetComponent<RectTransform>().localPosition = new Vector3(-540f, 0, 0f);
		tmpObj.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
		tmpObj.GetComponent<RectTransform>().sizeDelta = new Vector2(1080f, 0f);
		tmpObj.transform.SetAsFirstSibling();
		tmpObj.SetActive(false);
		charaObj = tmpObj;
		
		tmpObj = topObj.transform.FindChild("02_CHCA_countdown").gameObject;
		tmpObj.SetActive(false);
		countDownObject= tmpObj;
		countDownLastObject = tmpObj.transform.FindChild("02_camera_countdown_mdl_1").gameObject;
		
		tmpObj = topObj.transform.FindChild("02_CHCA_push2_gp").gameObject;
		tmpObj.SetActive(false);
		markerWaitObj= tmpObj;
		
		//撮影instrucion
		tmpObj = topObj.transform.FindChild("03_CHCA_hand_pict_gp").gameObject;
		// The instruction hand is moved under the scene object named UICamera and placed 30 units
		// in front of it.
		tmpObj.transform.parent = GameObject.Find("UICamera").transform;
		tmpObj.transform.localPosition = new Vector3(0f, 2.5f, 30f);
		tmpObj.SetActive(false);
		handPictObj= tmpObj;
		
		tmpObj = topObj.transform.FindChild("03_CHCA_bom_particle_gp").gameObject;
		tmpObj.SetActive(false);
		bombParticlObj= tmpObj;
		
		tmpObj = topObj.transform.FindChild("03_CHCA_explode_mdl_gp").gameObject;
		tmpObj.SetActive(false);
		exprobeObj= tmpObj;
		
		tmpObj = topObj.transform.FindChild("marker_frame_mdl").gameObject;
		tmpObj.SetActive(false);
		markerBorderObj= tmpObj;
		
		//版権素材
		tmpObj = topObj.transform.FindChild("04_photo_02_copy").gameObject;
		var copytex = tmpObj.GetComponent<SpriteRenderer>().sprite.texture;
		movieView.GetComponent<MovieViewController>().copyright.GetComponent <Image>().sprite = Sprite.Create(copytex, new Rect(0f, 0f, copytex.width, copytex.height), Vector2.zero);
		tmpObj.SetActive(false);
		movieView.GetComponent<MovieViewController>().controller = this;
	}


	void Update() {
	
		// A normalizedTime above 1 means the state has run past one full clip length. When the
		// countdown ends, the marker wait is shown; when the marker wait ends, the effects start
		// and the character follows a second later.
		if (countDownObject.activeSelf) {
			Animator anim = countDownLastObject.GetComponent<Animator>();
			if (anim != null) {
				AnimatorStateInfo infolist = anim.GetCurrentAnimatorStateInfo(0);
				
				if (infolist.normalizedTime > 1) {
					markerWaitObj.SetActive(true);
					countDownObject.SetActive(false);
				}
			}
		} else if (markerWaitObj.activeSelf) {
			Animator anim = markerWaitObj.GetComponent<Animator>();

			if (anim != null) {
				if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 1) {
					movieView.GetComponent<MovieViewController>().ShowGuideDialog(true);
					//キャラの登場
					StartCoroutine( playMovieDelay(1.0f) );
					bombParticlObj.SetActive(true);
					exprobeObj.SetActive(true);

					markerWaitObj.SetActive(false);
					markerBorderObj.SetActive(false);
				}
			}
		}

		// While this holds, resumeTime follows Time.time, so it marks the last moment the finished
		// movie was on screen.
		if (charaObj.activeSelf && !countDownObject.activeSelf && !showDialog){
			resumeTime = Time.time;
		}

	}


	public void MovieStart() {
		// Example: the last recorded time is 12.0 and MovieStart runs at 15.5; 3.5 < 5, so the
		// effects and character return without a countdown. At 18.0 the full path runs with the
		// intro dialog.
		if (resumeTime > 0 && Time.time - resumeTime < RESUME_TIME) {
			exprobeObj.SetActive(true);
			bombParticlObj.SetActive(true);
			movieView.GetComponent<MovieViewController>().ShowGuideDialog(true);
			//キャラの登場
			StartCoroutine( playMovieDelay(1.0f) );
			movieView.GetComponent<MovieViewController>().ShowButtons(true);
			showDialog = false;
		} else {
			showDialog = true;
			movieView.GetComponent<MovieViewController>().ShowButtons(false);
			markerWaitObj.SetActive(false);
			markerBorderObj.SetActive(true);
			charaObj.SetActive(true);
		}

		if (showDialog){
			movieView.GetComponent<MovieViewController>().ShowDialog(true);
			// Started by name so that StopCoroutine("showCntDown") in MovieReset can cancel it.
			StartCoroutine("showCntDown");
		}

		//ga
		GoogleAnalyticsV3.getInstance().LogEvent(new EventHitBuilder().SetEventCategory("Display").SetEventAction("/photo/character"));
	}

	/// <summary>
	/// After 1.5 s it closes the intro dialog, shows the buttons and starts the countdown that
	/// Update watches; clearing showDialog lets resumeTime recording begin once the countdown ends.
	/// </summary>
	private IEnumerator showCntDown()
	{
		yield return new WaitForSeconds(1.50f);
		movieView.GetComponent<MovieViewController>().ShowDialog(false);
		movieView.GetComponent<MovieViewController>().ShowButtons(true);

		countDownObject.SetActive(true);
		showDialog = false;
	}

	/// <summary>
	/// Waits the given seconds, then starts showMovieDelay, which shows the character one frame
	/// later.
	/// </summary>
	private IEnumerator playMovieDelay(float second)
	{
		yield return new WaitForSeconds(second);
		StartCoroutine( showMovieDelay(0.5f) );
	}

	private IEnumerator showMovieDelay(float second)
	{
		yield return null;
		charaObj.SetActive(true);
	}

	/// <summary>
	/// Stops a pending showCntDown, hides the countdown, character, marker wait, hand and effects,
	/// and resets the camera through the view.
	/// </summary>
	public void MovieReset() {

		//停止
		StopCoroutine("showCntDown");
		countDownObject.SetActive(false);
		charaObj.SetActive(false);
		
		markerWaitObj.SetActive(false);
		handPictObj.SetActive(false);
		bombParticlObj.SetActive(false);
		exprobeObj.SetActive(false);
		movieView.GetComponent<MovieViewController>().CameraReset();
	}
}
