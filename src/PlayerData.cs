/*
 * Holds the player's session ids and the server data for a Unity app, and runs its startup
 * handshake. appStart reads stored ids, then chains registerDevice (only when an id is missing),
 * getUserInfo, appData and campaignData through ApiManager callbacks, and each step reports to the
 * single stored _callback. When campaignData succeeds it reports SUCCESS and then calls
 * updateData, which refreshes the load image, the character list, the badge list and the banner
 * image in that order. appDataDict, campainDataDict, campaignId and the ids are filled by that
 * chain and read by later calls, so those calls depend on startup having run. Responses are
 * MiniJSON dictionaries, and their numbers are read as long before being cast to int.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Start must have run before updateCharList, updateBadgeList or registerBatch, because those use
/// charList and badgeList, which are only created there.
/// </summary>
public class PlayerData : Singleton<PlayerData> {

		/// <summary>
		/// Results passed to notify callbacks outside startup; ERROR_OTHER comes from registerBatch
		/// (badge already held, or an empty alert url) and from completeDeviceMode on status 400.
		/// </summary>
		public  enum RESULT_CODE {
				SUCCESS = 0,
				ERROR_NETWORK,
				ERROR_OTHER
		}
		/// <summary>
		/// Outcomes sent through _callback by the startup chain: ERROR_ACCOUNT_LOCK when the user
		/// entry is missing or user_status is not 0, ERROR_APP_VERUP when the store version is
		/// newer, and ERROR_NETWORK for HTTP or status failures.
		/// </summary>
		public  enum START_RESULT_CODE {
				SUCCESS = 0,
				ERROR_NETWORK,
				ERROR_ACCOUNT_LOCK,
				ERROR_APP_VERUP,
				ERROR_OTHER
		}

		/// <summary>
		/// These values match the int kept in photoType, which campaignData sets from
		/// photo_kirikae_kbn; until then it defaults to MOVIE (1).
		/// </summary>
		public  enum PHOTO_TYPE {
				MODEL_3D = 0,
				MOVIE
		}

		/// <summary>
		/// USER_ID and DEVICE_ID name both the PlayerPrefs entries and the JSON fields in the
		/// registerDevice and completeDeviceMode responses; CAMPAIGN_ID is also a PlayerPrefs int
		/// key compared in updateData.
		/// </summary>
		private const string USER_ID = "user_id";
		private const string DEVICE_ID = "device_id";
		public const string CAMPAIGN_ID = "campaign_id";

		private string userId;
		private string deviceId;
		/// <summary>
		/// Whole campaign response, null until campaignData succeeds; getCampainData and
		/// hasCampainData return null and false until then.
		/// </summary>
		private Dictionary<string, object> campainDataDict;
		/// <summary>
		/// Whole app-data response, null until appData succeeds; updataLoadData reads it directly,
		/// so it needs appData to have run.
		/// </summary>
		private Dictionary<string, object> appDataDict;

		private Dictionary<string, object> countryData;

		public string UserId {get{return userId;}}
		public string DeviceId {get{return deviceId;}}

		/// <summary>
		/// Set only by getCountryData, and only when a matching country code is found; otherwise it
		/// keeps its earlier value.
		/// </summary>
		public string countryAssetBundleUrl;

		/// <summary>
		/// 0 until campaignData stores the server's campaign_id; the char list, banner and badge
		/// requests all use it.
		/// </summary>
		private int campaignId;
		public int CampaignId { get { return campaignId; } }

		public bool isDataLoad { get { return _isDataLoad; } }
		private bool _isDataLoad;

		//.........................................................................
		public object getCampainData(string key)
		{
				return (campainDataDict == null) ? null : campainDataDict[key];
		}

		//.........................................................................
		public bool hasCampainData(string key)
		{
				return (campainDataDict == null) ? false : campainDataDict.ContainsKey(key);
		}

		//.........................................................................
		public object getAppData(string key)
		{
				return (appDataDict == null) ? null : appDataDict[key];
		}

		//.........................................................................
		public bool hasAppData(string key)
		{
				return (appDataDict == null) ? false : appDataDict.ContainsKey(key);
		}

		/// <summary>
		/// Filled from shop_list by updateShopList, null before that, and left as it was when a
		/// refresh fails.
		/// </summary>
		private Dictionary<string,object> shopList;
		/// <summary>
		/// Created in Start; the update methods move its Status from LOADING to SUCCESS or
		/// ERROR_NETWORK.
		/// </summary>
		private DataContainer charList;
		private DataContainer badgeList;

		public Dictionary<string, object> ShopList { get { return shopList; } }

		public DataContainer CharList { get { return charList; } }
		public DataContainer BadgeList { get { return badgeList; } }

		private Texture2D badgeAlertImg;
		public Texture2D BadgeAlertImg {
				get{ return badgeAlertImg;}
				set{ badgeAlertImg = value;}
		}

		/// <summary>
		/// Only campaignData writes this, through the private setter.
		/// </summary>
		public int photoType {
			get {
				return 	_photoType;
			}
			private set {
				_photoType = value;
			}
		}

		/// <summary>
		/// Sent as the last argument of registerPushToken; getUserInfo, RegisterDeviceData and
		/// completeDeviceMode reset it to empty.
		/// </summary>
		private string devToken = string.Empty;
		/// <summary>
		/// Push registration id; while it is empty, updateData calls RegisterDeviceData.
		/// </summary>
		private string gsmCode = string.Empty;
		

		private int _photoType = (int)PHOTO_TYPE.MOVIE;
	    
		/// <summary>
		/// The single startup callback used by every handler in the chain; calling appStart again
		/// replaces it.
		/// </summary>
		private PlayerData.onStartReady _callback;

		//.........................................................................

		//.........................................................................
		void Start () {
				charList = new DataContainer();
				badgeList = new DataContainer();
		}

		//.........................................................................
		void Update () {
		}

	public delegate void notify(RESULT_CODE result);
	public delegate void onResult(bool result);

	//.........................................................................
	public delegate void onStartReady(START_RESULT_CODE result);

	//.........................................................................
	public void checkUserStatus(onResult callback)
	{
		// ApiManager's error dialog is turned off for this request and turned back on at the start
		// of the response handler, before any branch returns.
		Singleton<ApiManager>.Instance.isErrorDialog = false;

		Singleton<ApiManager>.Instance.getUserInfo((code, result) =>
		{
			Singleton<ApiManager>.Instance.isErrorDialog = true;

			if (code != 200)
			{
				Debug.Log("getUserInfo code: " + code + ", result: " + result);
				callback(false);
				return;
			}

			var json = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
			// MiniJSON gives integers as long, so a direct cast of the boxed value to int would
			// throw; the value is unboxed as long first.
			int status = (int)(long)json["status"];
			if (status == 200)
			{
				var user = json.ContainsKey("user") ? json["user"] as Dictionary<string, object> : null;
				if (user == null)
				{
					callback(false);
					return;
				}
				int user_status = 1;
				if ((user["user_status"]) is string) {
					int.TryParse(user["user_status"] as string, out user_status);
				} else {
					user_status = (int)(long)user["user_status"];
				}

				callback(user_status == 2);
			}
			else 
			{
				responseError(status, json);
				callback(false);
				return;
			}
		}, userId, deviceId);
	}
	//.........................................................................
	public void checkCampaignId(onResult callback)
	{
		Singleton<ApiManager>.Instance.isErrorDialog = false;

		Singleton<ApiManager>.Instance.campaignData((code, result) =>
		{
			Singleton<ApiManager>.Instance.isErrorDialog = true;

			if (code != 200)
			{
				Debug.Log("campaignData code: " + code + ", result: " + result);
				callback(true);
				return;
			}

			var json = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
			int status = (int)(long)json["status"];
			if (status == 200)
			{
				int data_campaign_id = (int)(long)json[CAMPAIGN_ID];

				callback(data_campaign_id == campaignId);
			}
			else 
			{
				responseError(status, json);
				callback(false);
				return;
			}
		});
	}
		//.........................................................................
		public void checkAssetBundle(onResult callback)
		{
				Singleton<ApiManager>.Instance.isErrorDialog = false;

				Singleton<ApiManager>.Instance.campaignData((code, result) =>
				{
						Singleton<ApiManager>.Instance.isErrorDialog = true;

						if (code != 200)
						{
								Debug.Log("campaignData code: " + code + ", result: " + result);
								callback(false);
								return;
						}

						var json = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
						int status = (int)(long)json["status"];
						if (status == 200)
						{
								int data_campaign_id = (int)(long)json[CAMPAIGN_ID];

								bool new_asset = data_campaign_id != campaignId;
								if (getInt(json, "nurie_data_version") != getInt(campainDataDict, "nurie_data_version")) new_asset = true;
								if (getInt(json, "sagasu_data_version") != getInt(campainDataDict, "sagasu_data_version")) new_asset = true;
								if (getInt(json, "photo_data_version") != getInt(campainDataDict, "photo_data_version")) new_asset = true;
								if (getInt(json, "sagasu_img_version") != getInt(campainDataDict, "sagasu_img_version")) new_asset = true;

								callback(new_asset);
						}
						else 
						{
								responseError(status, json);
								callback(false);
								return;
						}
				});
		}

		//.........................................................................
		public IEnumerator appStart(onStartReady callback)
		{
				userId = PreviewLabs.PlayerPrefs.GetString(USER_ID, string.Empty);
				deviceId = PreviewLabs.PlayerPrefs.GetString(DEVICE_ID, string.Empty);

				// Stored before any request, because every handler in the chain reports through
				// it.
				this._callback = callback;

				yield return null;
				
				if (UserId.Equals(string.Empty) || DeviceId.Equals(string.Empty))
				{
					Singleton<ApiManager>.Instance.registerDevice(registerDevice);
				}
				else 
				{
					Singleton<ApiManager>.Instance.getUserInfo(getUserInfo, userId, deviceId);
				}
				
				yield return null;
		}

		/// <summary>
		/// On success saves the ids the server issued and continues with getUserInfo; every failure
		/// reports ERROR_NETWORK.
		/// </summary>
		private void registerDevice(int code, string result)
		{
			if (code != 200)
			{
				Debug.Log("code: " + code + ", result: " + result);
				_callback(START_RESULT_CODE.ERROR_NETWORK);
				return;
			}

			

			var json = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
			int status = (int)(long)json["status"];
			if (status == 200)
			{
				userId = json[USER_ID] as string;
				deviceId = json[DEVICE_ID] as string;
				// Saving the ids means the next appStart skips registration and goes straight to
				// getUserInfo.
				PreviewLabs.PlayerPrefs.SetString(USER_ID, UserId);
				PreviewLabs.PlayerPrefs.SetString(DEVICE_ID, DeviceId);

				Singleton<ApiManager>.Instance.getUserInfo(getUserInfo, userId, deviceId);
			}
			else 
			{
				responseError(status, json);
				_callback(START_RESULT_CODE.ERROR_NETWORK);
				return;
			}

			
		}

		//.........................................................................
		private void getUserInfo(int code, string result)
		{
			if (code != 200)
			{
				Debug.Log("getUserInfo code: " + code + ", result: " + result);
				_callback(START_RESULT_CODE.ERROR_NETWORK);
				return;
			}

			var json = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
			
			int status = (int)(long)json["status"];
			if (status == 200)
			{
				var user = json.ContainsKey("user") ? json["user"] as Dictionary<string, object> : null;
				if (user == null)
				{
					_callback(START_RESULT_CODE.ERROR_ACCOUNT_LOCK);
					return;
				}
				int user_status = 1;
				if ((user["user_status"]) is string) {
					int.TryParse(user["user_status"] as string, out user_status);
				} else {
					user_status = (int)(long)user["user_status"];
				}
				
				// gsmCode is taken only when android_gsm_code is a string; otherwise it keeps its
				// earlier value, and updateData checks it later.
				devToken = string.Empty;
				if((user["android_gsm_code"]) is string)
				{
					gsmCode = user["android_gsm_code"] as string;
				}

				if (user_status == 0)
				{
					Singleton<ApiManager>.Instance.appData(appData);
				}
				else 
				{
					_callback(START_RESULT_CODE.ERROR_ACCOUNT_LOCK);
					return; 
				}
			}
			else 
			{
				responseError(status, json);
				_callback(START_RESULT_CODE.ERROR_NETWORK);
				return;
			}
		}
	
	//.........................................................................
	public void getCountryData(notify callback, string countryCode)
	{
		Singleton<ApiManager>.Instance.countryData((code, result) =>
		{
			if (code != 200)
			{
				Debug.Log("appData code: " + code + ", result: " + result);
				callback(RESULT_CODE.ERROR_NETWORK);
				return;
			}
			
			var json = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
			
			countryData = json;
			
			List<object> list = countryData["country_list"] as List<object>;
			foreach(Dictionary<string, object> country in list)
			{
				string code_str = country["country_code"] as string;
				if (code_str == countryCode)
				{
					countryAssetBundleUrl = country["asset_bundle_path"] as string;
					break;
				}
			}
			
			callback(RESULT_CODE.SUCCESS);
		});
	}

		//.........................................................................
		private void appData(int code, string result)
		{
			if (code != 200)
			{
				Debug.Log("appData code: " + code + ", result: " + result);
				_callback(START_RESULT_CODE.ERROR_NETWORK);
				return;
			}

		    
			var json = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
		    
			int status = (int)(long)json["status"];
			if (status == 200)
			{
				appDataDict = json;

				string ver = appDataDict["android_app_version"] as string;



				if (CheckLatestVersion(ver)){

					//アプリがバージョンアップ必要
					_callback(START_RESULT_CODE.ERROR_APP_VERUP);
					// This runs after the callback returns, so the store version is saved only
					// after callers have been told about the required update.
					PreviewLabs.PlayerPrefs.SetString("android_app_version", ver);

					return;
				}
				
		   
				//campaignData
				Singleton<ApiManager>.Instance.campaignData(campaignData);
			}
			else 
			{
				responseError(status, json);
				_callback(START_RESULT_CODE.ERROR_NETWORK);
				return;
			}
		}
		
		/// <summary>
		/// Returns true only when the installed version is lower than the store version. For
		/// example, installed "1.2" gives 10002 and store "1.10" gives 10010, so the result is
		/// true. A bundle version of "none" returns false without comparing.
		/// </summary>
		public bool CheckLatestVersion(string storeVersion_in){
			
			string bundleVersion = getAppVersion();
			
			if(bundleVersion.Equals("none"))
			{
				return false;
			}
			
			int currentConvertVersion = ConvertCompareInteger(bundleVersion);
			int storeConvertVersion = ConvertCompareInteger(storeVersion_in);
			
			if(currentConvertVersion < storeConvertVersion){
				return true;
			}
			return false;
		}
		
		private int ConvertCompareInteger(string bundleVersion){
			char[] separator = {'.'};
			
			string[] version = bundleVersion.Split(separator);
			// Weighs only the first two dot-separated parts, so "1.10" becomes 10010 and "2.0"
			// becomes 20000; a third part is ignored, and a version with no dot throws on version[1].
			return int.Parse(version[0]) * 10000 + int.Parse(version[1]);
		}


		//.........................................................................
		private void campaignData(int code, string result)
		{
				if (code != 200)
				{
						Debug.Log("campaignData code: " + code + ", result: " + result);
						_callback(START_RESULT_CODE.ERROR_NETWORK);
						return;
				}
				
				var json = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
				int status = (int)(long)json["status"];
				if (status == 200)
				{
						campainDataDict = json;
			
			Debug.Log("before campaignId:" + campaignId);
						
						// campaign_id must be present, because the indexer throws for a missing
						// key.
						campaignId = (int)(long)campainDataDict[CAMPAIGN_ID];

			Debug.Log("after campaignId:" + campaignId);
						
			// getInt gives 0 when photo_kirikae_kbn is absent, which is MODEL_3D.
			photoType = getInt(campainDataDict, "photo_kirikae_kbn");
			Debug.Log("photoType:" + photoType);
			
						_callback(START_RESULT_CODE.SUCCESS);
						updateData();
						
						
				}
				else 
				{
						responseError(status, json);
						_callback(START_RESULT_CODE.ERROR_NETWORK);
						return;
				}
		}
		
		public string getAppVersion(){
			return GetVersionName_();
		}
	
		public string GetVersionName_() {
			AndroidJavaObject pkgInfo = GetPackageInfo();
			return pkgInfo.Get<string>("versionName");
		}
		
		/// <summary>
		/// Goes from UnityPlayer.currentActivity to the application context, then to its
		/// PackageManager, then to getPackageInfo for the app's own package name; this works only
		/// in an Android player.
		/// </summary>
		AndroidJavaObject GetPackageInfo() {
			AndroidJavaClass  cls   = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject obj   = cls.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject ctx   = obj.Call<AndroidJavaObject>("getApplicationContext");
			AndroidJavaObject pkgMgr = ctx.Call<AndroidJavaObject>("getPackageManager");
			AndroidJavaObject pkgInfo = pkgMgr.Call<AndroidJavaObject>("getPackageInfo", ctx.Call<string>("getPackageName"),pkgMgr.GetStatic<int> ("GET_ACTIVITIES"));
			return pkgInfo;
		}
		
		//.........................................................................
		public void updataLoadData(notify callback)
		{
			
				string url_str = appDataDict["data_load_img_url"].ToString();
				int image_ver = getInt(appDataDict, "data_load_img_version");
				string key = "DataLoadImg";


				string path = getCampainImagePath();
				
			
				//.....画像のダウンロード
				if (PreviewLabs.PlayerPrefs.GetInt(key, 0) != image_ver || ! System.IO.File.Exists(path))
				{
						if (System.IO.File.Exists(path))
						{
								System.IO.File.Delete(path);
								Debug.Log("delete DataLoadImg to " + path);
						}
						
						StartCoroutine(downloadCampaignData(code =>
						{
							callback(code);
						}, url_str, path, key, image_ver));
				}
				else
				{
						callback(RESULT_CODE.SUCCESS);
				}
		}

		//.........................................................................
		private IEnumerator downloadCampaignData(notify callback, string url, string path, string key, int version)
		{
				if (url.Equals(string.Empty))
				{
						callback(RESULT_CODE.SUCCESS);
						yield break;
				}
				
				WWW www = new WWW(url);
				yield return www;
				if (!string.IsNullOrEmpty(www.error))
				{
						Debug.Log(www.error);
						callback(RESULT_CODE.ERROR_NETWORK);
				}
				else
				{
						Debug.Log(www.bytesDownloaded);
						System.IO.File.WriteAllBytes(path, www.bytes);
						Debug.Log("save CampaignData image to " + path);
						
						callback(RESULT_CODE.SUCCESS); 	
				}
		}
		/// <summary>
		/// temporaryCachePath is a cache folder whose files can disappear, which is why callers
		/// also check that the file exists.
		/// </summary>
		public static string getCampainImagePath()
		{
				return Application.temporaryCachePath + "/campaignImage.png";
		}

	/// <summary>
	/// Registers the push token first when gsmCode is empty. The load image is refreshed only when
	/// campaignId differs from the saved CAMPAIGN_ID int (default 0). The badge list is fetched
	/// only after the char list succeeds, and the banner only after the badge list succeeds.
	/// </summary>
	public void updateData()
	{


		// デバイストークン登録
	if (gsmCode == null || gsmCode.Equals(string.Empty))
	{
		RegisterDeviceData(null);
	}

	

		if (campaignId != PreviewLabs.PlayerPrefs.GetInt(CAMPAIGN_ID, 0))
		{
			// The char list refresh runs whatever loadImgResult is.
			updataLoadData(loadImgResult =>
			{
				updateCharList(charListResult =>
				{
					if (charListResult == RESULT_CODE.SUCCESS)
					{
						updateBadgeList(badgeListResult =>
						{
							//バナー画像DL
							if (badgeListResult == RESULT_CODE.SUCCESS)
							{
								StartCoroutine(downloadBunnerImage());
						}
						}); // バッチ情報取得
					}
				}); // キャラクタ情報取得(nurie)
		});
		}
		else
		{
						updateCharList(charListResult =>
						{
								if (charListResult == RESULT_CODE.SUCCESS)
								{
										updateBadgeList(badgeListResult =>
										{
												//バナー画像DL
												if (badgeListResult == RESULT_CODE.SUCCESS)
												{
														StartCoroutine(downloadBunnerImage());
												}
										}); // バッチ情報取得
								}
						}); // キャラクタ情報取得(nurie)
		}
		


		
	}

		//.........................................................................
		public void responseError(int status, Dictionary<string, object> json)
		{
				string error_code = json["error_code"] as string;
				string error_msg = json["error_msg"] as string;

				Debug.Log("status : " + status + ", error_code: " + error_code + ", error_msg: " + error_msg);
		}

		//.........................................................................
		public void updateShopList()
		{
				updateShopList(null);
		}
		//.........................................................................
		public static int getInt(Dictionary<string, object> json, string name)
		{
				if (!json.ContainsKey(name)) return 0;

				int value = 0;
				if ((json[name]) is string) 
				{
						int.TryParse(json[name] as string, out value);
				} else  {
						value = (int)(long)json[name];
				}
				return value;
		}
		

	//.........................................................................
	public void updateShopList(notify callback)
	{
			Singleton<ApiManager>.Instance.shopList((code, result) =>
			{
					var json = (code == 200) ? MiniJSON.Json.Deserialize(result) as Dictionary<string, object> : null;
					if (json != null && getInt(json, "status") == 200)
					{
							shopList = json["shop_list"] as Dictionary<string, object>;
							if (callback != null)
							{
									callback(RESULT_CODE.SUCCESS);
							}
					}
					else if (callback != null)
					{
							callback(RESULT_CODE.ERROR_NETWORK);
					}
			});
	}
	

		//.........................................................................
		public void updateCharList()
		{
				updateCharList(null);
		}

		//.........................................................................
		public void updateCharList(notify callback)
		{
				charList.Status = DataContainer.DATA_STATUS.LOADING;
				Singleton<ApiManager>.Instance.charaList((code, result) =>
				{
						if (code != 200)
						{
								Debug.Log("charList code: " + code + ", result: " + result);
								if (callback != null)
								{
										callback(RESULT_CODE.ERROR_NETWORK);
								}
								charList.Status = DataContainer.DATA_STATUS.ERROR_NETWORK;
								return;
						}

						var json = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
						int status = (int)(long)json["status"];
						if (status == 200)
						{
								charList.JsonData = json;
								charList.Status = DataContainer.DATA_STATUS.SUCCESS;
								if (callback != null)
								{
										callback(RESULT_CODE.SUCCESS);
								}
						}
						else 
						{
								int error_code = (int)(long)json["error_code"];
								// When this path is taken, JsonData keeps its earlier contents
								// even though Status becomes SUCCESS.
								if (error_code == 3)
								{//メンテ期間中はエラーを返さない
										charList.Status = DataContainer.DATA_STATUS.SUCCESS;
										if (callback != null)
										{
												callback(RESULT_CODE.SUCCESS);
										}
								}
								else
								{
										charList.Status = DataContainer.DATA_STATUS.ERROR_NETWORK;
										if (callback != null)
										{
												callback(RESULT_CODE.ERROR_NETWORK);
										}
								}
						}
				},  userId, deviceId, campaignId);
		}

		//.........................................................................
		public void updateBadgeList()
		{
				updateBadgeList(null);
		}

		//.........................................................................
		public void updateBadgeList(notify callback)
		{
				badgeList.Status = DataContainer.DATA_STATUS.LOADING;
				Singleton<ApiManager>.Instance.getBatchList((code, result) =>
				{
						if (code != 200)
						{
								Debug.Log("getBatchList code: " + code + ", result: " + result);
								if (callback != null)
								{
										callback(RESULT_CODE.ERROR_NETWORK);
								}
								badgeList.Status = DataContainer.DATA_STATUS.ERROR_NETWORK;
								return;
						}

						var json = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
						int status = (int)(long)json["status"];
						if (status == 200)
						{
								StartCoroutine(downloadBadgeImages(json["batch_list"] as List<object>));

								badgeList.JsonData = json;
								badgeList.Status = DataContainer.DATA_STATUS.SUCCESS;
								if (callback != null)
								{
										callback(RESULT_CODE.SUCCESS);
								}
						}
						else 
						{
								badgeList.Status = DataContainer.DATA_STATUS.ERROR_NETWORK;
								if (callback != null)
								{
										callback(RESULT_CODE.ERROR_NETWORK);
								}
						}
				},  userId, deviceId);
		}

		/// <summary>
		/// Badge and banner files are named by campaign id in the cache folder; marker images go in
		/// a marker folder under persistentDataPath instead.
		/// </summary>
		public static string getBadgePath(int campaignId)
		{
				return UnityEngine.Application.temporaryCachePath + "/badge_" + campaignId + ".png";
		}

		public static string getBadgeAlertPath()
		{
				return UnityEngine.Application.temporaryCachePath + "/badge_alert.png";
		}

		public static string getBunnerPath(int campaignId)
		{
				return UnityEngine.Application.temporaryCachePath + "/bunner_" + campaignId + ".png";
		}
  
		public static string getTutorialPath(int tutorialId)
		{
				return Application.temporaryCachePath + "/tutorial_" + tutorialId + ".png";
		}

		public static string getMarkerPath(string copi_name){
				return Application.persistentDataPath + "/marker/" + copi_name + ".png";
		}

	//.........................................................................
	private IEnumerator downloadBadgeImages(List<object> list)
	{
		if (list != null)
		{
			foreach (var obj in list)
			{
				if (obj is Dictionary<string, object>)
				{
					Dictionary<string, object> badge = obj as Dictionary<string, object>;
					int campaignId = (int)(long)badge[CAMPAIGN_ID];
					string imgUrl = badge["batch_img_url"].ToString();
					int imgVersion = getInt(badge, "batch_img_version");
					if (imgUrl == null || imgUrl.Equals(string.Empty)) continue;

					string key = "badge_" + campaignId;
					string path = getBadgePath(campaignId);
					if (PreviewLabs.PlayerPrefs.GetInt(key, 0) < imgVersion || !System.IO.File.Exists(path))
					{
							WWW www = new WWW(imgUrl);
							yield return www;
							if (!string.IsNullOrEmpty(www.error))
							{
									Debug.Log(www.error);
							}
							else
							{
									Debug.Log(www.bytesDownloaded);
									System.IO.File.WriteAllBytes(path, www.bytes);
									PreviewLabs.PlayerPrefs.SetInt(key, imgVersion);

									Debug.Log("save badge image to " + path);
							}
					}
				}
			}
		}
	}


		/// <summary>
		/// Starts updateShopList and yields one frame; it does not wait for the response, and the
		/// result is not used.
		/// </summary>
		public IEnumerator getShopList()
		{
					updateShopList(result =>
					{
							if (result == RESULT_CODE.SUCCESS)
							{
							}
					});

			yield return null;
	}

	/// <summary>
	/// Uses the same version-or-missing-file rule as the badge images, with the campaign's
	/// collection_bnr fields; a missing url key ends without a download.
	/// </summary>
	private IEnumerator downloadBunnerImage()
	{
		string imgUrl = (!campainDataDict.ContainsKey("collection_bnr_img_url")) ? string.Empty : (string)campainDataDict["collection_bnr_img_url"];
		int imgVersion = getInt(campainDataDict, "collection_bnr_img_version");
		if (imgUrl == null || imgUrl.Equals(string.Empty)) yield break;

		string key = "bunner_" + campaignId;
		string path = getBunnerPath(campaignId);
		if (PreviewLabs.PlayerPrefs.GetInt(key, 0) < imgVersion || !System.IO.File.Exists(path))
		{
			WWW www = new WWW(imgUrl);
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.Log(www.error);
			}
			else
			{
				Debug.Log(www.bytesDownloaded);
				System.IO.File.WriteAllBytes(path, www.bytes);
				PreviewLabs.PlayerPrefs.SetInt(key, imgVersion);

				Debug.Log("save bunner image to " + path);
			}
		}
	}



		//.........................................................................
		public void registerBatch()
		{
				registerBatch(null);
		}

		/// <summary>
		/// Asks badgeList for its data through getData. When the list already has a badge for the
		/// current campaignId, it reports ERROR_OTHER and sends no request; otherwise it calls the
		/// registerBatch API. When the status is not SUCCESS and dict is null, no callback is made.
		/// </summary>
		public void registerBatch(notify callback)
		{
				DataContainer.callback onBadgeList = (dataStatus, dict) =>
				{
						if (dataStatus == DataContainer.DATA_STATUS.SUCCESS || dict != null)
						{
								bool exist_batch = false;
								if (dict != null)
								{
			Debug.Log(dict.Keys.ToString());
			List<object> list = dict["batch_list"] as List<object>;
										
										if (list != null)
										{
			Debug.Log(list.ToString());
												foreach (Dictionary<string, object> badge in list)
												{
														// Compared through getInt, so a campaign_id sent as
														// a string or as a number both match.
														if (getInt(badge, CAMPAIGN_ID) == campaignId)
														{
																Debug.Log("got already badge.");
																exist_batch = true;

																if (callback != null)
																{
																		callback(RESULT_CODE.ERROR_OTHER);
																}
																break;
														}
												}
										}
								}

								if (!exist_batch)
								{

										Singleton<ApiManager>.Instance.registerBatch((code, result) =>
										{
												if (code != 200)
												{
														Debug.Log("registerBatch code: " + code + ", result: " + result);
														if (callback != null)
														{
																callback(RESULT_CODE.ERROR_NETWORK);
														}
														return;
												}

												var json = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
												int status = (int)(long)json["status"];
												if (status == 200)
												{
														string url_str = json["batch_alert_img_url"].ToString();
														int image_ver = (int)(long)json["batch_alert_img_version"];
														
														StartCoroutine(downloadBatchAlertImg(callback, url_str, image_ver));
												}
												else if (status == 411)
												{
														string url_str = json["batch_alert_img_url"].ToString();
														int image_ver = (int)(long)json["batch_alert_img_version"];
														
														StartCoroutine(downloadBatchAlertImg(callback, url_str, image_ver));
												}
												else 
												{
														if (callback != null)
														{
																callback(RESULT_CODE.ERROR_NETWORK);
														}
														return;
												}
										}, userId, deviceId, campaignId);
								}
						}
				};
				badgeList.getData(onBadgeList);
		}

		private IEnumerator downloadBatchAlertImg(notify callback, string url, int version)
		{
				// An empty alert url has no image to show, so the caller gets ERROR_OTHER, as for a
				// badge held already.
				if (url.Equals(string.Empty))
				{
						if (callback != null)
						{
								callback(RESULT_CODE.ERROR_OTHER);
						}
						yield break;
				}

				WWW www = new WWW(url);
				yield return www;
				if (!string.IsNullOrEmpty(www.error))
				{
						if (callback != null)
						{
								callback(RESULT_CODE.ERROR_NETWORK);
						}
				}
				else
				{

						// Every alert image is written to the same badge_alert.png, replacing any
						// earlier one.
						string path = getBadgeAlertPath();
						Debug.Log(www.bytesDownloaded);
						System.IO.File.WriteAllBytes(path, www.bytes);

						// Refreshes badgeList without a callback, so SUCCESS below is reported
						// before that refresh finishes.
						updateBadgeList();

						if (callback != null)
						{
								callback(RESULT_CODE.SUCCESS);
						}
				}
		}
		
	/// <summary>
	/// Sends token together with the current ids. On 200 it replaces and saves the ids (Flush
	/// writes them now), reports SUCCESS and reruns updateData. Status 400 reports ERROR_OTHER, and
	/// other statuses make no callback.
	/// </summary>
	public void completeDeviceMode(notify callback, string token)
	{
		

					Singleton<ApiManager>.Instance.completeDeviceMode((code, result) =>
			{

				if (code != 200)
				{
						Debug.Log("completeDeviceMode code: " + code + ", result: " + result);
						if (callback != null)
						{
								callback(RESULT_CODE.ERROR_NETWORK);
						}
						return;
				}

				var json = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;

				int status = (int)(long)json["status"];
				if (status == 200)
				{
						userId = json[USER_ID].ToString();
						deviceId = json[DEVICE_ID].ToString();
						PreviewLabs.PlayerPrefs.SetString(USER_ID, UserId);
						PreviewLabs.PlayerPrefs.SetString(DEVICE_ID, DeviceId);
						PreviewLabs.PlayerPrefs.Flush();

						if (callback != null)
						{
								callback(RESULT_CODE.SUCCESS);
						}
			// Clearing gsmCode makes the following updateData call RegisterDeviceData, which
			// registers the push token under the new ids.
			gsmCode = string.Empty;
			devToken = string.Empty;
			
			updateData();
			
				}
				else if (callback != null && status == 400)
				{
						callback(RESULT_CODE.ERROR_OTHER);
				}
		}, token, userId, deviceId);
	}
		//.........................................................................
		public static void showData(Dictionary<string, object> json)
		{
				foreach (KeyValuePair<string, object> kvp in json) 
				{
						Debug.Log("key: " + kvp.Key + ", value: " + kvp.Value);

						if (kvp.Value is Dictionary<string, object>)
						{
								showData(kvp.Value as Dictionary<string, object>);
						}
						else if (kvp.Value is List<object>)
						{
								showDataList(kvp.Value as List<object>);
						}
				}
		}

		//.........................................................................
		public static void showDataList(List<object> json)
		{
				foreach (var obj in json) 
				{
						Debug.Log("obj: " + obj);

						if (obj is Dictionary<string, object>)
						{
								showData(obj as Dictionary<string, object>);
						}
						else if (obj is List<object>)
						{
								showDataList(obj as List<object>);
						}
				}
		}
	
	//デバイスIDの登録
	private void RegisterDeviceData(notify callback)
	{
			
		string regstr = GameObject.Find ("_GcmEvents").GetComponent<GcmEvents> ().m_regid;//nullの場合あり
		
		if(regstr == null) {
			if (callback != null)
			{
					callback(RESULT_CODE.SUCCESS);
			}
			return;
		}
		
		gsmCode = regstr;
		devToken = string.Empty;
		
		// The error dialog is off for this request and is turned back on at the start of the
		// response handler.
		Singleton<ApiManager>.Instance.isErrorDialog = false;
		
		Singleton<ApiManager>.Instance.registerPushToken((code, result) =>
		{
		Singleton<ApiManager>.Instance.isErrorDialog = true;

				if (code != 200)
				{
						Debug.Log("registerPushToken code: " + code + ", result: " + result);
						if (callback != null)
						{
								callback(RESULT_CODE.SUCCESS);
						}
						return;
				}

				var json = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
				int status = (int)(long)json["status"];
				if (status == 200)
				{
						Debug.Log("regist devToken :" + devToken);
						Debug.Log("regist gsmCode :" + gsmCode);

			  if (callback != null)
				{
						callback(RESULT_CODE.SUCCESS);
				}

				}

				else  if (callback != null)
								{
										callback(RESULT_CODE.SUCCESS);
								}

		}, UserId, DeviceId, gsmCode, devToken);
	}
}
