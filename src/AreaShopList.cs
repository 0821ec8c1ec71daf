/*
 * Builds the shop list for one region. Refresh looks up the region named by title in the player's
 * shop data. It adds a folder header row for each entry whose value is a list, and a button row
 * for each shop dictionary inside that list, then reports load end. A shop button asks the
 * controller for a parental alert and passes openUrl and cancel as the two continuations. isOpen
 * blocks a second request until Update clears it a quarter second after either continuation stamps
 * t.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class AreaShopList : ScrollController {
	//エリアに属する１フォルダ分のパーツ
	public RectTransform AreaFolderItem;

	//各フォルダのタイトル
	public Text title;

	/// <summary>
	/// Time at which openUrl or cancel last ran. Zero means no reset is pending.
	/// </summary>
	private float t;

	/// <summary>
	/// True from the moment an alert is requested until Update clears it, so repeated taps cannot
	/// stack alerts.
	/// </summary>
	private bool isOpen;

	//親画面から実行される初期化
	public override void Refresh(){
		t = 0;
		isOpen = false;

		// Starts each rebuild scrolled to position zero of the parent ScrollRect.
		transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 0;

		//プレイヤーデータが持っている店舗リストのDictionary取得
		Dictionary<string, object> data = Singleton<PlayerData>.Instance.ShopList;

		//その中からこの県に当たる店舗のリストを取得
		Dictionary<string, object> shoplist = data[title.text] as Dictionary<string, object> ;

		//Dictionaryに入っている要素数分ループ
		foreach (KeyValuePair<string, object> area in shoplist) {
			//要素がDictionary、及びキー単独入力の場合は処理スキップ
			if (area.Value is List<object>) {
				//パーツをobjectに
				RectTransform obj = Instantiate(AreaFolderItem) as RectTransform;
				//要素登録
				obj.SetParent(this.transform, false);

				//GUIテキスト設定
				var text = obj.GetComponentInChildren<Text>();
				text.text = area.Key;

				//描画リストに要素を追加
				itemList.Add(obj);

				// Entries whose value is not a list are skipped. Inside a list, items that are not
				// dictionaries are skipped too.
				var list = area.Value as List<object>;
				foreach(var item in list){
					if (item is Dictionary<string, object>) {
						var shop = item as Dictionary<string, object>;

						//パーツをobjectに
						RectTransform objitem = Instantiate(prefab) as RectTransform;
						//要素登録
						objitem.SetParent(this.transform, false);

						//　ボタンオブジェクト取得
						var itemtexts = objitem.GetComponentsInChildren<Text>();
						//　アドレスオブジェクト取得
						foreach (var itemtext in itemtexts) {
							if (itemtext.name.Equals ("ShopAddress")) {
								//　各データを挿入
								itemtext.text = shop ["address"] as string;
							}
							if (itemtext.name.Equals ("ShopName")) {
								//　各データを挿入
								itemtext.text = shop ["shop_name"] as string;
							}
						}
						//描画リストに要素を追加
						itemList.Add(objitem);

						Button shopbutton = objitem.GetComponent<Button>();
						shopbutton.onClick.AddListener(() => {
							GameObject go = GameObject.Find("UICamera").gameObject;
							// Requests an alert only when the ParentAlertView object is inactive
							// and this list has no request pending.
							if(!go.transform.FindChild("ViewList/ParentAlertView").gameObject.activeSelf && !isOpen){
								isOpen = !isOpen;
								Singleton<Controller>.Instance.showParentalAlert(openUrl,cancel,shop,ErrorAlertView.ERROR_ALERT_CODE.OPEN_BROWER);
							}
						});
					}
				}
			}
		}
		loadEndCallback ();
	}

	IEnumerator openUrl(Dictionary<string, object> param){

		Debug.Log("openUrl");
		Debug.Log("openUrl");

		AndroidJavaClass cUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject oCurrentActivity = cUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

		// Hands the shop's shop_url to the Java dialog class as a static field, then calls its
		// static Call with the current activity.
		AndroidJavaClass cActivity = new AndroidJavaClass("com.nordedex.kidscamera.webviewdialog.WebViewDialog");
		cActivity.SetStatic("url", param["shop_url"] as string);
		cActivity.CallStatic("Call", oCurrentActivity);
		
		t = Time.time;

		yield return null;
	}

	IEnumerator cancel(Dictionary<string, object> param){
		t = Time.time;

		yield return null;
	}

	void Update () {
		// Example: t = 10.0 and isOpen is true; at Time.time 10.3 the gap 0.3 exceeds 0.25, so
		// both reset and taps work again.
		if(t != 0 && Time.time - t > 0.25f && isOpen){
			isOpen = false;
			t = 0;
		}
		base.Update ();

	}
}
