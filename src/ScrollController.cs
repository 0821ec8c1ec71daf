/*
 * Base for scrollable lists whose rows are built only once the enclosing view has finished
 * opening. OnEnable resets the flags, finds the first parent Animator on an object whose name
 * contains "View", and clears the rows. Update waits for that animator's OpenedIdle state, or
 * starts at once if none was found. It then shows the indicator and runs Refresh a frame later.
 * Subclasses override Refresh to fill itemList and must call loadEndCallback, which stops the
 * indicator and sets isLoadEnd.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ScrollController : MonoBehaviour {
	//あらかじめ作っておく用テンプレ
	public RectTransform prefab;
	
	/// <summary>
	/// Cached after the first enable, so the parent search runs only while it is still null.
	/// </summary>
	private Animator anim;
	AnimatorStateInfo info;

	//親要素のアニメーションがアウトまで終わったフラグ
	private bool isStart;
	
	/// <summary>
	/// Public read and protected write, so only subclasses mark loading done.
	/// </summary>
	private bool _isLoadEnd;
	public bool isLoadEnd{
		get{
			return _isLoadEnd;
		}
		protected set{
			_isLoadEnd = value;
		}
	}
	
	//描画リスト
	public List<RectTransform> itemList = new List<RectTransform>();
	
	void Start () {
	}

	void OnEnable(){
		isLoadEnd = false;
		isStart = false;

		//　初回はanimがnullのためここで取得
		if(anim == null){
			Animator[] parentAnims = GetComponentsInParent<Animator>();

			foreach(Animator parentAnim in parentAnims){
				if(parentAnim.gameObject.name.IndexOf("View") != -1){
					anim = parentAnim;
					info = anim.GetCurrentAnimatorStateInfo (0);
					break;
				}
			}
		}

		ClearList ();
	}

	void OnDisable(){
		Debug.Log ("OnDisable");
	}
	
	IEnumerator refCol(){
		Debug.Log ("refCol");
		// A zero wait still defers Refresh to a later frame.
		yield return new WaitForSeconds(0f);
		Refresh();
		yield return new WaitForSeconds(0f);
	}
	
	protected void loadEndCallback(){
		Debug.Log ("loadEndCallback");
		StartCoroutine(IndicatorManager.StopIndicator ());
		isLoadEnd = true;
	}

	//親画面から実行される初期化
	public virtual void Refresh(){
		foreach(string item in ShowList()){
			//パーツをobjectに
			RectTransform obj = Instantiate(prefab) as RectTransform;
			//親Transformに登録
			obj.SetParent(this.transform, false);
			//GUIテキスト設定
			Text text = obj.GetComponentInChildren<Text>();
			text.text = item;
			
			//描画リストに要素を追加
			itemList.Add(obj);
		}
		//終了処理
		loadEndCallback ();
	}
	
	protected void Update () {
		//　親のアニメーションを監視し、終了したら自分の表示スタート
		if (!isStart) {
			//anim探知をしている場合
			if(anim != null){
				// Checked every frame until the parent reaches OpenedIdle; isStart then prevents a
				// second refresh.
				if(anim.GetCurrentAnimatorStateInfo(0).IsName("OpenedIdle")){
					isStart = true;
					StartCoroutine (IndicatorManager.ShowIndicator ());
					StartCoroutine (refCol ());
				}
			}
			//anim探査を行っていない場合
			else{
				isStart = true;
				StartCoroutine (IndicatorManager.ShowIndicator ());
				StartCoroutine (refCol ());
			}


		}
	}
	
	//実際に表示するリスト部分
	protected virtual IEnumerable<object> ShowList(){
		// The default yields one empty string, so the base Refresh builds a single row with empty
		// text.
		yield return string.Empty;
	}
	
	//リスト消去
	protected void ClearList(){
		// Destroys each row's GameObject before emptying the list, so rebuilt lists never show
		// stale rows.
		if (itemList.Count > 0) {
			foreach(RectTransform obj in itemList){
				Destroy(obj.gameObject);
			}
			//全部Destroyしたら、リストを全消去
			itemList.Clear();
		}
	}
	
}
