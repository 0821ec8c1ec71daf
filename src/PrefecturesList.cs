/*
 * Lists each top-level key of the player's shop data as a button. A click copies the button's Name
 * text into the next view's title. It then restarts areaShopList so that list rebuilds against the
 * new title, and asks parent to move to the next view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PrefecturesList : ScrollController {

	public ViewSelector parent;
	public RectTransform next;

	public AreaShopList areaShopList;

	void Update () {
		base.Update ();
	}

	//親画面から実行される初期化
	public override void Refresh(){

		PlayerData data = Singleton<PlayerData>.Instance;
		Dictionary<string, object> shopList = data.ShopList;

		foreach (string key in shopList.Keys) {
	
			//パーツをobjectに
			RectTransform obj = Instantiate(prefab) as RectTransform;
			//要素登録
			obj.SetParent(this.transform, false);
			//GUIテキスト設定
			Text[] texts = obj.GetComponentsInChildren<Text>();

			foreach (Text text in texts) {
				if (text.name.Equals ("Name")) {
					//　各データを挿入
					text.text = key;
				} 

			}
			//描画リストに要素を追加
			itemList.Add(obj);

			Button button = obj.GetComponent<Button>();
			button.onClick.AddListener(() =>
				{
					// Finds the title Text of the next view's navigation bar, which AreaShopList
					// reads as the region key.
					Text viewName = next.FindChild("ReturnNavBar").FindChild("Title").GetComponent<Text>();
					StartCoroutine(showAreaDetail(viewName,button));
				});
		}
		//終了通知
		loadEndCallback ();
	}


	IEnumerator showAreaDetail(Text text,Button button){
		// Waits one frame before reading the button text and switching views.
		yield return null;
		foreach (Text buttonText in button.GetComponentsInChildren<Text>()) {

			if (buttonText.name.Equals ("Name")) {
				text.text = buttonText.text;
				break;
			}
		}
		//　店舗一覧表示
		areaShopList.gameObject.SetActive (false);
		areaShopList.gameObject.SetActive (true);
		GameObject view = next.gameObject;
		parent.onClickButtonNextView(view);
		yield return null;
	}

}
