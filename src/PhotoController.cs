/*
 * Runs a character photo session. A countdown and a marker-wait animation play first; then the
 * character appears with effects and can be dragged across the ground plane, touched to play
 * reactions, rescaled and posed for a screenshot. Initialize must run first: it finds the child
 * objects, gathers every Animator under the character, sets up the shutter sound and hands itself
 * to the CameraViewController on photoView. Update moves through the stages each frame, reads
 * touch and mouse input, and raises isTakeScreenShot once a requested pose is reached. PhotoStart
 * and PhotoReset begin and end a session, and resumeTime lets a quick restart skip the countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class PhotoController : MonoBehaviour {
	
	/// <summary>
	/// Seconds after the last recorded frame within which PhotoStart goes straight back to the
	/// character.
	/// </summary>
	private static float RESUME_TIME = 5f;

	private GameObject charaObj;
	/// <summary>
	/// Name of the character root: "PICT_ROOT" when that child exists, "MMEL_PICT" otherwise.
	/// Dragging and recentering move this root, while scaling acts on its PICT_ch_anim child.
	/// </summary>
	private string charaObjName = string.Empty;
	private GameObject markerWaitObj;
	private GameObject handPictObj;
	private GameObject bombParticlObj;
	private GameObject exprobeObj;
	private GameObject markerBorderObj;
	private GameObject countDownObject;
	private GameObject countDownLastObject;
	private AudioClip clip;
	private AudioSource source;
	/// <summary>
	/// Every Animator under the character, inactive ones included, gathered in Initialize; the
	/// touch, pose and idle triggers are sent to each.
	/// </summary>
	private Animator[] animList;
	/// <summary>
	/// Time.time of the last Update frame in which the character was shown and no pose was pending;
	/// it stays 0 until then, so the first PhotoStart always counts down.
	/// </summary>
	private float resumeTime;
	private bool changeFlag;
	private bool isFirstDrug;
	/// <summary>
	/// Set by a single touch or a held mouse button while the character is shown, and cleared when
	/// a session starts or resets; while it is false, an idle character brings up the hand
	/// instruction.
	/// </summary>
	private bool isDialogFlag;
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
	
	private GameObject _photoView;
	public GameObject photoView{
		get {return _photoView;}
		set {_photoView =value;}
	}
	
	private float f;

	private bool _isPose;
	public bool isPose {
		get { return _isPose; }
		set { _isPose = value; }
	}

	public GameObject getCharaObj() {
		return charaObj;
	}
	
	//撮影スタート
	public bool _isTakeScreenShot;
	/// <summary>
	/// Raised in Update when the pose is reached and cleared in TakeShotPose; nothing in this class
	/// reads it.
	/// </summary>
	public bool isTakeScreenShot {
		get { return _isTakeScreenShot; }
		set { _isTakeScreenShot = value; }
	}

	private GameObject fadePanel;

	private void Awake() {
	}

	public void Initialize() {
		GameObject topObj = this.gameObject;
		GameObject tmpObj = null;
		
		if( topObj.transform.FindChild("PICT_ROOT") == null ) {
			charaObjName = "MMEL_PICT";
		} else {
			charaObjName = "PICT_ROOT";
		}

		tmpObj = topObj.transform.FindChild(charaObjName).FindChild("PICT_ch_anim").gameObject;
		tmpObj.SetActive(false);
		charaObj = tmpObj;

		// The fade effect is optional: ex_fade is tried before fade, and if neither exists
		// fadePanel stays null and every later use is skipped by its null check.
		Transform effect = charaObj.transform.FindChild("Halloween_PICT/ex_fade");
		if ( effect == null) {
			effect = charaObj.transform.FindChild("Halloween_PICT/fade");
		}
		if (effect) {
			fadePanel = effect.gameObject;
			fadePanel.transform.parent = GameObject.Find("UICamera").transform;
			fadePanel.transform.localPosition = new Vector3(0f, 2.5f, 30f);
			fadePanel.SetActive(false);
		}
		
		animList = charaObj.GetComponentsInChildren<Animator>(true);
		Debug.Log("animList"+animList);
		
		// Unlike the other parts, the countdown is only looked up here and is not hidden.
		tmpObj = topObj.transform.FindChild("02_CHCA_countdown").gameObject;
		countDownObject= tmpObj;
		countDownLastObject = tmpObj.transform.FindChild("02_camera_countdown_mdl_1").gameObject;
		
		tmpObj = topObj.transform.FindChild("02_CHCA_push2_gp").gameObject;
		tmpObj.SetActive(false);
		markerWaitObj= tmpObj;
		
		//撮影instrucion
		tmpObj = topObj.transform.FindChild("03_CHCA_hand_pict_gp").gameObject;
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
		photoView.GetComponent<CameraViewController>().copyright.GetComponent <Image>().sprite = Sprite.Create(copytex, new Rect(0f, 0f, copytex.width, copytex.height), Vector2.zero);
		tmpObj.SetActive(false);

		tmpObj = topObj.transform.FindChild("02_photo_02_stump").gameObject;
		var frametex = tmpObj.GetComponent<SpriteRenderer>().sprite.texture;
		photoView.GetComponent<CameraViewController>().photoFramePanel.GetComponent <Image>().sprite = Sprite.Create(frametex, 
		                                                                                                             new Rect(0f, 0f, frametex.width, frametex.height), Vector2.zero);

		tmpObj.SetActive(false);

		// Shutter sound for the pose; playOnAwake is off, so it plays only through source.Play.
		clip  = Resources.Load<AudioClip>("sound/se_E");
		source = this.gameObject.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.clip = clip;

		photoView.GetComponent<CameraViewController>().controller = this;
	}

	void Update() {
	
		// A normalizedTime above 1 means the watched state has run past one clip length. When the
		// countdown ends, the marker wait is shown; when the marker wait ends, the character,
		// effects and fade appear and the touch flags are cleared for the new session.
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
				AnimatorStateInfo infolist = anim.GetCurrentAnimatorStateInfo(0);
				
				if (infolist.normalizedTime > 1) {
					charaObj.SetActive(true);
					photoView.GetComponent<CameraViewController>().ShowDialog(true);
					//キャラの登場
					bombParticlObj.SetActive(true);
					exprobeObj.SetActive(true);
					markerWaitObj.SetActive(false);
					markerBorderObj.SetActive(false);
					isFirstDrug = false;
					isDialogFlag = false;

					if (fadePanel) {
						fadePanel.SetActive(true);
					}
				}
			}
		}
		
		// Waits for any animator to reach the touch state requested by TakeShotPose. The first
		// match plays the sound, raises isTakeScreenShot, hides the hand and dialog, and ends the
		// check.
		if (isPose) {
			foreach (Animator anim in animList) {
				if (anim != null) {
					var ani_info = anim.GetCurrentAnimatorStateInfo(0);
					if (ani_info.IsName("04_PICT_ch_touch")) {

						source.Play();

						isTakeScreenShot = true;
						isPose = false;
						handPictObj.SetActive(false);
						photoView.GetComponent<CameraViewController>().ShowDialog(false);
						break;
					}
				}
			}
		} else if (charaObj.activeSelf) {
			if (Input.touchCount == 1 || Input.GetMouseButton(0)) {
				isDialogFlag = true;
				// Raycasts the pointer against the UI so that a press on a button or panel neither
				// drags nor touches the character.
				PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
				eventDataCurrentPosition.position = Input.mousePosition;
				List<RaycastResult> results= new List<RaycastResult>();
				EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

				if (results.Count == 0 ) {
					//touch drag
					if (Input.touchCount == 0 ? !Input.GetMouseButtonDown(0) : Input.touches[0].phase != TouchPhase.Began) {
						Vector3 pos = gameObject.transform.FindChild(charaObjName).transform.position;
						// Mouse X moves the root along world x and Mouse Y along world z, each
						// scaled by photoDragSpeed, so height is unchanged.
						pos.x += Input.GetAxis("Mouse X") *photoDragSpeed.x;
						pos.z += Input.GetAxis("Mouse Y") *photoDragSpeed.y;
						gameObject.transform.FindChild(charaObjName).transform.position = pos;
					} else {
				
						// The upper bound of the integer Random.Range is exclusive, so touch_no is
						// 1 or 2 and the trigger is touch_01 or touch_02.
						int touch_no = UnityEngine.Random.Range(1,3);
						foreach (Animator anim in animList) {
							if (anim != null) {
								// An animator in the leave state is returned to idle instead of
								// reacting.
								if (anim.GetCurrentAnimatorStateInfo(0).IsName("04_PICT_ch_leave")) {
									anim.SetTrigger("leave_to_idle");
								} else {
									anim.SetTrigger("touch_0"+touch_no);
									anim.SetTrigger("touch");
								}
							}
						}

					}
				}
			} else {
				if (isDialogFlag && !isFirstDrug && !handPictObj.activeSelf) {
					isFirstDrug = true;
				} 
			}
			foreach (Animator anim in animList) {
				if (anim != null) {
					var ani_info = anim.GetCurrentAnimatorStateInfo(0);
					
					// Once the idle state has run more than ten clip lengths, the character is
					// sent to its leave state.
					if (ani_info.IsName("04_PICT_ch_idle") && !ani_info.IsName("04_PICT_ch_leave") &&
					    ani_info.normalizedTime > 10f) {
						anim.SetTrigger("idel_to_leave");
					}
					
					// Before the first press, the hand instruction is shown as soon as any
					// animator is idle.
					if (!isDialogFlag && !handPictObj.activeSelf && ani_info.IsName("04_PICT_ch_idle")) {
						handPictObj.SetActive(true);
					}
				}
			}
			
			// Recorded on every frame of this branch, so a pending pose pauses the recording.
			resumeTime = Time.time;
		}
	}

	public void CharaScaleChange(float scale) {
		Debug.Log("CharaScaleChange: "+scale);
		charaObj.transform.localScale = new Vector3(scale, scale, scale);
	}

	public float minScale = 0.5f;
	public float maxScale = 3.0f;
	public float scaleRate = 0.1f;
	/// <summary>
	/// Adds scaleRate to the current x scale and clamps only at maxScale. With the defaults, 2.95 +
	/// 0.1 = 3.05 becomes 3.0 on all three axes.
	/// </summary>
	public void CharaAddScale() {
		var localScale = charaObj.transform.localScale.x;
		Debug.Log("localScale: "+localScale);

		localScale += scaleRate;
		if (localScale > maxScale) {
			localScale = maxScale;
		}
		charaObj.transform.localScale = new Vector3(localScale, localScale, localScale);
	}

	/// <summary>
	/// Mirrors CharaAddScale at the lower end: 0.55 - 0.1 = 0.45 is raised to minScale 0.5.
	/// </summary>
	public void CharaSubScale() {
		var localScale = charaObj.transform.localScale.x;
		Debug.Log("localScale: "+localScale);

		localScale -= scaleRate;
		if (localScale < minScale) {
			localScale = minScale;
		}
		charaObj.transform.localScale = new Vector3(localScale, localScale, localScale);
	}
	
	/// <summary>
	/// Arms isPose so that Update watches for the touch state, and sets on every animator a trigger
	/// chosen from its current state; both the idel_to_touch and idle_to_touch names are set. It
	/// needs animList from Initialize.
	/// </summary>
	public void TakeShotPose() {
		isPose = true;
		isTakeScreenShot = false;

		if (charaObj) {
			foreach (Animator anim in animList) {
				var ani_info = anim.GetCurrentAnimatorStateInfo(0);
			
				anim.SetTrigger(ani_info.IsName("04_PICT_ch_idle") ? "idel_to_touch" : "leave_to_touch");
				anim.SetTrigger(ani_info.IsName("04_PICT_ch_idle") ? "idle_to_touch" : "leave_to_touch");
			}
		}
	}
	
	public void PhotoStart() {
		// Example: the last recorded time is 40.0 and PhotoStart runs at 43.0; 3 < 5, so the
		// character, effects, fade and dialog return at once. At 46.0 the countdown restarts and
		// the root goes back to x = 0, z = 0 with its height kept.
		if (resumeTime > 0 && Time.time - resumeTime < RESUME_TIME) {
			exprobeObj.SetActive(true);
			bombParticlObj.SetActive(true);
			charaObj.SetActive(true);

			if (fadePanel) {
				fadePanel.SetActive(true);
			}
			
			photoView.GetComponent<CameraViewController>().ShowDialog(true);
		} else {
			countDownObject.SetActive(true);
			markerWaitObj.SetActive(false);
			markerBorderObj.SetActive(true);

			if (fadePanel) {
				fadePanel.SetActive(false);
			}

			Vector3 pos = gameObject.transform.FindChild(charaObjName).transform.position;
			pos.x = 0;
			pos.z = 0f;
			gameObject.transform.FindChild(charaObjName).transform.position = pos;
		}
		
		//ga
		GoogleAnalyticsV3.getInstance().LogEvent(new EventHitBuilder().SetEventCategory("Display").SetEventAction("/photo/character"));
	}



	/// <summary>
	/// Hides every part, clears the touch flags, resets the camera through the view and recenters
	/// the root on x and z. resumeTime is kept, so a PhotoStart within five seconds still resumes.
	/// </summary>
	public void PhotoReset() {
		countDownObject.SetActive(false);
		charaObj.SetActive(false);
		
		markerWaitObj.SetActive(false);
		markerBorderObj.SetActive(false);
		handPictObj.SetActive(false);
		bombParticlObj.SetActive(false);
		exprobeObj.SetActive(false);

		if (fadePanel) {
			fadePanel.SetActive(false);
		}

		isFirstDrug = false;
		isDialogFlag = false;
		photoView.GetComponent<CameraViewController>().CameraReset();
		Vector3 pos = gameObject.transform.FindChild(charaObjName).transform.position;
		pos.x = 0;
		pos.z = 0f;
		gameObject.transform.FindChild(charaObjName).transform.position = pos;
	}
}
