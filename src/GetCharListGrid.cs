/*
 * Shows a character collection grid. It first asks PlayerData whether the asset bundle changed. If
 * it did, it shows a new-campaign alert that retries the request, and ends loading with no rows.
 * Otherwise it fetches CharList and gathers the caught indexes. For each index from 1 to
 * character_max_num it adds a coloured or grey sprite from the resource bundle. Caught characters
 * get a button that opens the detail popup at that index.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;

public class GetCharListGrid : ScrollController
{
	private const string BasePath = "Image/charactor_image/";
	private int charaMax = 30;

	public RectTransform popup;

	public override void Refresh()
	{
		//キャンペーンIDが変わったたらダウンロードし直し。
		Singleton<PlayerData>.Instance.checkAssetBundle((result) => {
			if(result){
				Singleton<Controller>.Instance.showSuccessAlert(Singleton<ApiManager>.Instance.RetryRequest,null,ErrorAlertView.ERROR_ALERT_CODE.NEW_CAMPAIGN);
				loadEndCallback ();
			}else{
				DataContainer.callback callback = (status, dict) => {

					List<int> caughtIndexes = new List<int>();
					if (dict != null) {
						Debug.Log(dict.Keys.ToString());
						var charaList = dict["character_list"] as List<object>;
						if (charaList != null) {
							Debug.Log(charaList.ToString());
							foreach(Dictionary<string,object> item in charaList){
								int id = int.Parse(item["character_index"].ToString());
								// An index of zero or below is counted as character 1.
								if(id <= 0){
									id = 1;
								}
								caughtIndexes.Add(id);
							}
						}

					}

					// The campaign value is unboxed as long first, so it must be stored as a long
					// for this cast to succeed.
					charaMax = (int)(long)Singleton<PlayerData>.Instance.getCampainData("character_max_num");

					var assets = Singleton<Controller>.Instance.getResourceBundle ();

					for (int i = 1; i <= charaMax; i++) {

						bool existFlag = false;
						if (caughtIndexes.Contains (i)) {
							existFlag = true;
						}

						// The {1:00} format pads to two digits. For example, i = 7 loads
						// chara_s_07 when caught and chara_s_grey_07 when not.
						Texture2D texture = assets.Load (string.Format ("{0}{1:00}", existFlag ? "chara_s_" : "chara_s_grey_", i)) as Texture2D;

						// An index with no matching texture gets no row at all.
						if (texture == null) {
							continue;
						}

						var obj = Instantiate (prefab) as RectTransform;
						obj.SetParent (this.transform, false);

						var image = obj.GetComponentInChildren<Image> ();

						image.sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), Vector2.zero);
						if (existFlag) {
							// The index lives on each button, so every listener reads its own
							// button's value rather than the loop variable.
							obj.gameObject.AddComponent<CharaButton> ();
							CharaButton button = obj.GetComponent<CharaButton> ();
							button.index = i;
							button.onClick.AddListener (() => {
								Debug.Log ("button.index" + button.index);
								popup.GetComponent<CharaDetailPopupController> ().SetIndex (button.index);
								popup.gameObject.SetActive (true);
							});
						}


						itemList.Add (obj);
					}
					loadEndCallback ();


				};
				Singleton<PlayerData>.Instance.CharList.getData(callback);
			}
		});
	}

	void Update ()
	{
		base.Update ();
	}

	/// <summary>
	/// Button subclass that carries the character index for the popup.
	/// </summary>
	public class CharaButton : Button
	{
		public int index;
	}
}
