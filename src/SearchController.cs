/*
 * Runs a timed catch sequence on a marker and reveals the character that the server returns.
 * Initialize looks up named children, reparents the result panel under the search view and the
 * effects under the particle camera, hides them, and registers itself with SearchView. SearchStart
 * shows the countdown. Update then advances a stage machine keyed on which object is active:
 * countdown, waiting marker, then pushed marker. A press on the waiting marker triggers GetChara,
 * whose callback fills the result images and sets getFlag. That flag lets Update show the effects
 * and the result, and ResetSearch returns everything to hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using MiniJSON;

public class SearchController : MonoBehaviour 
{


	#region Variables
	private GameObject searchResultObject;
	private GameObject searchCountDownObject;
	private GameObject searchCountDownLastObject;
	private GameObject searchPushWaitMarkerObject;
	private GameObject searchPushWaitHandObject;
	private GameObject searchPushedMarkerObject;
	private GameObject searchBombObject;
	private GameObject searchExpredeObject;
	private GameObject searchConfettiObject;
	private GameObject searchNextButton;
	private GameObject markerBorderObj;

	/// <summary>
	/// Set while a press has been seen on the waiting marker, and cleared when the countdown ends
	/// so a new round starts unpressed.
	/// </summary>
	private bool changeFlag;
	/// <summary>
	/// Set only by a successful GetChara response and cleared by ResetSearch; until then the
	/// pushed-marker stage keeps waiting.
	/// </summary>
	private bool getFlag;
	/// <summary>
	/// Normalized time of the waiting marker's animation in the last frame a press was held; its
	/// integer part counts completed loops.
	/// </summary>
	private float f;
	private int getCharaIndex;

	private Camera _particleCamera;
	private Camera _monoCamera;
	private GameObject _searchView;

	public Camera particleCamera 
	{
		get {
			return this._particleCamera;
		}
		set {
			_particleCamera = value;
		}
	}
	public Camera monoCamera 
	{
		get {
			return this._monoCamera;
		}
		set {
			_monoCamera = value;
		}
	}
	public GameObject searchView 
	{
		get {
			return this._searchView;
		}
		set {
			_searchView = value;
		}
	}
	#endregion

	#region MonoBehaviuor
	private void Awake(){
	}
	#endregion
	/// <summary>
	/// Dereferences searchView and particleCamera, so both must be assigned first; Update also
	/// reads the fields filled here.
	/// </summary>
	public void Initialize()
	{

		GameObject visibleObjects = gameObject;
		GameObject tempObj;

		// ----------------------------------- search_result 検索ー結果
		
		
		tempObj = visibleObjects.transform.FindChild("03_CHCA_ch_256_gp").gameObject;
		// After reparenting, the following lines reset position, scale and size delta so the
		// panel's layout comes only from its existing anchors within the search view.
		tempObj.GetComponent<RectTransform>().SetParent(this._searchView.GetComponent<RectTransform>().transform);
		

		tempObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
		tempObj.GetComponent<RectTransform>().localPosition = new Vector3(0,0,0);
		tempObj.GetComponent<RectTransform>().localScale = new Vector3(1f,1f,1f);
		tempObj.GetComponent<RectTransform>().sizeDelta = new Vector2(0,0);
		// First sibling is drawn first in Unity UI, so the result panel renders behind the search
		// view's other children.
		tempObj.transform.SetAsFirstSibling();
		tempObj.SetActive(false);

		searchResultObject = tempObj;
		
		
		// ------------------------------- 検索結果ー画面のボタン初期化処理
		tempObj = searchResultObject.transform.FindChild("03_CHCA_next_search").gameObject;
		tempObj.GetComponent<Button>().onClick.AddListener(_searchView.GetComponent<SearchView>().ResultNext);
		LangPatch.RelpaseButtonImage (ref tempObj);
		searchNextButton = tempObj;

		
		
		// -------------------------------- マーカー判定処理前演出初期化処理
		
		// ------------------------------------- bom [ 0 , 5 , 60 ]
		tempObj = visibleObjects.transform.FindChild("03_CHCA_bom_particle_gp").gameObject;
		tempObj.SetActive(false);
		// The next line overrides the kept world position, fixing the bomb 60 units ahead of and 5
		// above the camera so it follows the view.
		tempObj.transform.parent = particleCamera.transform;
		tempObj.transform.localPosition = new Vector3(0,5,60);
		searchBombObject = tempObj;
		
		
		// ---------------------------------- particle_tuto_comfetti_pref
		tempObj = visibleObjects.transform.FindChild("03_CHCA_particle_confetti_gp").gameObject;
		tempObj.transform.parent = particleCamera.transform;
		tempObj.transform.localPosition = new Vector3(0,0,50);
		tempObj.SetActive(false);
		searchConfettiObject = tempObj;
		
		
		
		// ------------------------------------ カウントダウン初期化処理
		tempObj = visibleObjects.transform.FindChild("02_CHCA_countdown").gameObject;
		searchCountDownObject = tempObj;

		// The end of this child's Animator clip is what Update uses to detect that the countdown
		// has finished.
		searchCountDownLastObject = tempObj.transform.FindChild("02_camera_countdown_mdl_1").gameObject;
		
		

		
		
		// ---------------------------------- マーカー選択処理初期化
		
		tempObj = visibleObjects.transform.FindChild("02_CHCA_push1_gp").gameObject;
		tempObj.SetActive(false);
		searchPushWaitMarkerObject = tempObj;
		
		
		tempObj = visibleObjects.transform.FindChild("02_CHCA_push2_gp").gameObject;
		tempObj.SetActive(false);
		searchPushedMarkerObject = tempObj;
		
		
		tempObj = visibleObjects.transform.FindChild("03_CHCA_hand_pict_gp").gameObject;
		tempObj.SetActive(false);
		searchPushWaitHandObject = tempObj;
		
		
		
		tempObj = visibleObjects.transform.FindChild("marker_frame_mdl").gameObject;
		tempObj.SetActive(false);
		markerBorderObj = tempObj;
		
		
		
		tempObj = visibleObjects.transform.FindChild("03_CHCA_explode_mdl_gp").gameObject;
		tempObj.SetActive(false);
		searchExpredeObject = tempObj;
		
		
		
		searchView.GetComponent<SearchView>().controller = this;
	}



	/// <summary>
	/// Only the first active stage in the order countdown, waiting marker, pushed marker is handled
	/// each frame.
	/// </summary>
	private void Update()
	{


		// ------------------------------ タイトル終了後カウントダウンの演出処理
		if( searchCountDownObject.activeSelf )
		{
			// -------------------------------------- if != null カウントダウン演出再生終了処理
			Animator cAnimator = searchCountDownLastObject.GetComponent<Animator>();
			
			if( cAnimator != null ){
				var currentState = cAnimator.GetCurrentAnimatorStateInfo(0);
				// normalizedTime passes 1 once the clip has played through a full time.
				if( currentState.normalizedTime > 1f ){
					
					// -----------------------------------  カウントダウンを終了して待受処理の開始
					searchPushWaitMarkerObject.SetActive(true);

					// The hand points at the marker until it is pressed; the press starts the
					// request.
					searchPushWaitHandObject.SetActive(true);

					// ------------------------------ カウントダウン演出非表示
					searchCountDownObject.SetActive(false);
					
					changeFlag = false;
					f = 0;
				}
			}
		}
		else if( searchPushWaitMarkerObject.activeSelf ) // ------ マーカー選択処理
		{
			
			Animator sAnimator = searchPushWaitMarkerObject.GetComponentInChildren<Animator>();
			var currentState = sAnimator.GetCurrentAnimatorStateInfo(0);
			// Every frame the press is held, f is overwritten, so it records the time of the
			// latest held frame.
			if( ( Input.touchCount == 1 || Input.GetMouseButton(0) ) )
			{
				changeFlag = true;
				
				f = currentState.normalizedTime;
				// ------------------------------ 指差し演出非表示
				searchPushWaitHandObject.SetActive(false);
			}
			
			// Example: a press last held at 2.4 gives f=2.4 and (int)f=2, so the swap fires while
			// time is between 3.0 and 3.1. Holding at 3.05 sets f to 3.05 and delays the swap to
			// the next loop. If a frame misses the window, the check succeeds again near 4.0.
			if( changeFlag && (currentState.normalizedTime - (int)f) > 1 && ( ( currentState.normalizedTime % 1f ) < 0.1f ) && currentState.normalizedTime / 1 > 1 
			   )
			{
				searchPushedMarkerObject.SetActive(true);
				searchPushWaitMarkerObject.SetActive(false);
				// The waiting marker is already hidden, so this branch is not entered again and
				// the request is sent once per press.
				GetChara();
			}	
			
			
		}
		else if( searchPushedMarkerObject.activeSelf ) // -------------------------------------- マーカー選択正解処理
		{
			Animator cAnimator = searchPushedMarkerObject.GetComponent<Animator>();
			
			// The pushed marker's animation keeps playing until the server response sets getFlag.
			if(getFlag)
			{
				if( cAnimator != null ){
					var currentState = cAnimator.GetCurrentAnimatorStateInfo(0);
					if( currentState.normalizedTime > 1f )
					{
						// The length equals the camera-to-marker distance, placed on z so that
						// adding it to a screen point increases its depth.
						Vector3 forward = Vector3.forward * Vector3.Distance(searchPushedMarkerObject.transform.position, monoCamera.transform.position) ;

						Debug.Log("hey" + forward);
						Debug.Log("hey" + monoCamera.ScreenToWorldPoint(monoCamera.WorldToScreenPoint( searchPushedMarkerObject.transform.position) + forward ));
						searchBombObject.SetActive(true);
						searchExpredeObject.SetActive(true);
						searchConfettiObject.SetActive(true);
						searchResultObject.SetActive(true);
						searchPushedMarkerObject.SetActive(false);
						markerBorderObj.SetActive(false);
						
						// The marker's screen position is pushed deeper by that distance and
						// converted back to world space. This gives a point on the same screen
						// position behind the marker.
						searchView.GetComponent<SearchView>().SetSearchResultImage(searchResultObject, monoCamera.ScreenToWorldPoint( monoCamera.WorldToScreenPoint( searchPushedMarkerObject.transform.position) + forward));
					}
				}
			}
		}
		
	}
	
	/// <summary>
	/// Enters the countdown stage, which Update picks up on the next frame.
	/// </summary>
	public void SearchStart()
	{
		searchCountDownObject.SetActive(true);
		markerBorderObj.SetActive(true);
	}
	
	public void ResetSearch()
	{
		getFlag = false;
		searchResultObject.SetActive(false);
		searchCountDownObject.SetActive(false);
		searchPushWaitMarkerObject.SetActive(false);
		searchPushWaitHandObject.SetActive(false);
		searchPushedMarkerObject.SetActive(false);
		// Re-enables this child so the next round starts with it visible.
		searchPushedMarkerObject.transform.FindChild("CHCA_mdl").gameObject.SetActive(true);
		searchBombObject.SetActive(false);
		searchExpredeObject.SetActive(false);
		searchConfettiObject.SetActive(false);
		
		markerBorderObj.SetActive(false);
	}
	
	
	
	// -------------------------------------------------- キャラ獲得
	private void GetChara()
	{
		Debug.Log("GetChara");
		ApiManager.onComplete onComplete = delegate(int status, string result) 
		{

			Debug.Log ("WWW Result : " + result);
			// On a non-200 HTTP status, tracking is unlocked and getFlag stays false, so no result
			// is revealed.
			if (status != 200) {
				Debug.Log ("GetChara code: " + status + ", result: " + result);
				Controller.Instance.isLockTracking = false;
			}	
			else {
				var data = Json.Deserialize (result) as Dictionary<string, object>;
				// MiniJSON returns integers as long, hence the double cast. A body that fails to
				// parse gives code 0 and takes the alert branch.
				int code = data != null ? (int)(long)data["status"] : 0;
				if (code == 200){
					if(data != null)
					{
						
						// ------------------------------------ リザルト表示

						Debug.Log (data.Keys.ToString());
						getCharaIndex = (int)(long)data["character_index"];
						int charaMax = (int)(long)PlayerData.Instance.getCampainData( "character_max_num" );

						Debug.Log ("getCharaIndex : " + getCharaIndex);
						
						// Clamps to 1..charaMax; for example, 0 becomes 1, and 15 with a maximum
						// of 12 becomes 12.
						if (getCharaIndex >= charaMax) {
							getCharaIndex = charaMax;
						} else if (getCharaIndex <= 0) {
							getCharaIndex = 1;
						}
						GoogleAnalyticsV3.getInstance().LogEvent(new EventHitBuilder().SetEventCategory ("Display").SetEventAction("/catch/character").SetEventLabel(getCharaIndex.ToString()));//トラッキング送信
					
						Debug.Log ("getCharaIndex : " + getCharaIndex);

						// "{1:00}" pads to two digits, so index 7 loads "chara_l_07".
						Texture2D resCh = Controller.Instance.getResourceBundle().Load(String.Format("{0}{1:00}","chara_l_",getCharaIndex)) as Texture2D;
						searchResultObject.transform.FindChild("03_CHCA_ch_256").FindChild("Ch").GetComponent<Image>().sprite = Sprite.Create(resCh, new Rect(0, 0, resCh.width, resCh.height), Vector2.zero );
						
						Texture2D resName = Controller.Instance.getResourceBundle().Load(String.Format("{0}{1:00}","name_",getCharaIndex)) as Texture2D;
						searchResultObject.transform.FindChild("03_catch_CH_name").GetComponent<Image>().sprite = Sprite.Create(resName, new Rect(0, 0, resName.width, resName.height), Vector2.zero );
						PlayerData.Instance.updateCharList ();
						
						
						// Set after the sprites are assigned, so Update reveals a filled result.
						getFlag = true;
					}
				} 
				else {
					Debug.Log ("GetChara code: " + status + ", result: " + result);
					// Shows an alert whose action is ApiManager's RetryRequest.
					Controller.Instance.showSuccessAlert (ApiManager.Instance.RetryRequest, null, ErrorAlertView.ERROR_ALERT_CODE.NEW_CAMPAIGN);
					Controller.Instance.isLockTracking = false;
				}
			}

			return;

		};
		
		// The callback runs later, when the request completes; the user, device and campaign ids
		// come from PlayerData.
		ApiManager.Instance.getChara(onComplete, PlayerData.Instance.UserId, PlayerData.Instance.DeviceId, PlayerData.Instance.CampaignId);
		

	}
	
}
