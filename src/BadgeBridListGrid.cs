/*
 * Fills a grid with badge images. Refresh clears the old rows and requests BadgeList data from
 * PlayerData. In the callback it collects each campaign_id from batch_list, then creates one row
 * per id. Each row's sprite comes from the file at PlayerData.getBadgePath for that id.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BadgeBridListGrid : ScrollController {
	private const string BasePath = "Image/";

	Texture2D texture;

	public override void Refresh() {
		ClearList();

		DataContainer.callback callback = (status, dict) => {
			// A null dict with SUCCESS status still reaches loadEndCallback and leaves an empty
			// grid. Any other status with a null dict never ends the load.
			if (status == DataContainer.DATA_STATUS.SUCCESS || dict != null) {
				Dictionary<int,string> dictionary = new Dictionary< int,string>();
				if (dict != null) {
					Debug.Log(dict.Keys.ToString());
					var batchList = dict["batch_list"] as List<object>;
					if (batchList != null) {
						Debug.Log(batchList.ToString());
						foreach(Dictionary<string,object> result in batchList){
							// Each campaign_id must be unique, since Dictionary.Add throws on a
							// repeated key.
							dictionary.Add (int.Parse (result["campaign_id"].ToString ()), result["batch_img_url"].ToString ());
						}
					}
				}

				foreach (int key in dictionary.Keys) {

					var obj = Instantiate (prefab) as RectTransform;
					obj.SetParent (this.transform, false);

					var image = obj.GetComponentInChildren<Image> ();

					string path = PlayerData.getBadgePath (key);
						byte[] fileData = System.IO.File.ReadAllBytes (path);
						// The zero size is only a placeholder; LoadImage resizes the texture to
						// the decoded file's dimensions.
						Texture2D texture = new Texture2D (0, 0, TextureFormat.ARGB32, false);
						texture.LoadImage (fileData);
						image.sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), Vector2.zero);

					itemList.Add (obj);
				}
				loadEndCallback ();
			}
		};
		Singleton<PlayerData>.Instance.BadgeList.getData (callback);
	}

	void Update () {
		base.Update ();
	}
}
