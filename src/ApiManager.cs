/*
 * Wraps the app's HTTP endpoints. Refresh builds a table that maps each API_URL value to a full
 * address made from a base address and the domain stored in PlayerPrefs, and each endpoint method
 * takes its address from that table. Endpoints that take data either send a WWWForm as a POST body
 * or append a QueryString for a GET, and both paths go through request, which starts the _request
 * coroutine. _request waits for the response, derives a status code, shows or closes alerts
 * through Controller, and reacts to certain server status and error_code pairs through PlayerData.
 * It then hands the code and text to the caller's onComplete callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using Utils.Web;

/// <summary>
/// urlList is only created in Awake, so an endpoint method called before Awake would hit a null
/// table.
/// </summary>
public class ApiManager : Singleton<ApiManager>
{
    /// <summary>
    /// Cache of full addresses keyed by endpoint; it holds whatever domain was stored when Refresh
    /// last ran.
    /// </summary>
    private Dictionary<API_URL, string> urlList;
    private string URL_PREFIX
    {
        get
        {
            // Evaluated on every read, so it changes as soon as the stored domain does; the table
            // only picks up the new value on the next Refresh.
            return string.Format("https://kids.shop.example/{0}", PreviewLabs.PlayerPrefs.GetString("domain"));   
        }
    }
    private string URL_PREFIX_TMP = "https://www.stub.example/shop_api_stub";

    /// <summary>
    /// When true, a failed connection also raises Controller's CONNECT_ERROR alert with
    /// RetryRequest as its action; the callback is called either way.
    /// </summary>
    public bool isErrorDialog = true;
    public enum API_URL
    {
        REGISTER_DEVICE,
        GET_USER_INFO,
        APP_DATA,
        CAMPAIGN_DATA,
        GET_BATCH_LIST,
        REGISTER_BATCH,
        SHOP_LIST,
        GET_DEVICE_MOVE_CODE,
        COMPLETE_DEVICE_MOVE,
        DATA_MIGRATION_NOTE,
        PRIVACYPOLICY,
        LICENSE,
        QA,
        TERM,
        GET_CHARA,
        GET_CHARA_LIST,
        CHECK_PRESENT,
        DEREGISTER_PRESENT,
        USAGE,
        REGISTER_PUSH_TOKEN,
        COUNTRY_DATA,
        NORDEDEX_STORE,
    }

    void Awake()
    {
        urlList = new Dictionary<API_URL, string>();
        Refresh();
    }

    /// <summary>
    /// Rebuilds the table from the current domain; call it after the stored domain changes, because
    /// the endpoint methods read only the cached addresses.
    /// </summary>
    public void Refresh()
    {
        // Clear is required because Dictionary.Add throws on a key that is already present, so a
        // second Refresh would fail without it.
        urlList.Clear();
        urlList.Add(API_URL.REGISTER_DEVICE, URL_PREFIX + "/api/register_device");
        urlList.Add(API_URL.GET_USER_INFO, URL_PREFIX + "/api/get_user_info");
        urlList.Add(API_URL.APP_DATA, URL_PREFIX + "/assets/json/app_data.json");
        urlList.Add(API_URL.CAMPAIGN_DATA, URL_PREFIX + "/assets/json/campaign_data.json");
        urlList.Add(API_URL.GET_BATCH_LIST, URL_PREFIX + "/api/get_batch_list");
        urlList.Add(API_URL.REGISTER_BATCH, URL_PREFIX + "/api/register_batch");
        urlList.Add(API_URL.SHOP_LIST, URL_PREFIX + "/assets/json/shop_list.json");
        urlList.Add(API_URL.GET_DEVICE_MOVE_CODE, URL_PREFIX + "/api/get_device_move_code");
        urlList.Add(API_URL.COMPLETE_DEVICE_MOVE, URL_PREFIX + "/api/complete_device_move");
        urlList.Add(API_URL.DATA_MIGRATION_NOTE, URL_PREFIX + "/assets/html/data_migration_note.html");
        urlList.Add(API_URL.PRIVACYPOLICY, URL_PREFIX + "/assets/html/privacypolicy.html");
        urlList.Add(API_URL.LICENSE, URL_PREFIX + "/assets/html/license.html");
        urlList.Add(API_URL.QA, URL_PREFIX + "/assets/html/qa_google.html");
        urlList.Add(API_URL.TERM, URL_PREFIX + "/assets/html/term_google.html");
        urlList.Add(API_URL.GET_CHARA, URL_PREFIX + "/api/get_chara");
        urlList.Add(API_URL.GET_CHARA_LIST, URL_PREFIX + "/api/get_chara_list");
        urlList.Add(API_URL.CHECK_PRESENT, URL_PREFIX + "/api/check_present");
        urlList.Add(API_URL.DEREGISTER_PRESENT, URL_PREFIX + "/api/deregister_present");
        urlList.Add(API_URL.USAGE, URL_PREFIX + "/assets/html/usage.html");
        urlList.Add(API_URL.REGISTER_PUSH_TOKEN, URL_PREFIX + "/api/register_push_token");
        urlList.Add(API_URL.COUNTRY_DATA, URL_PREFIX + "/assets/json/country_data.json");

        // Unlike the other entries, this address does not use URL_PREFIX; it uses a separate base
        // address with the same stored domain.
        urlList.Add(API_URL.NORDEDEX_STORE, string.Format("https://www.shop.example/{0}", PreviewLabs.PlayerPrefs.GetString("domain")));  
    }

    void Update()
    {

    }

    /// <summary>
    /// Returns an empty string when the key is absent; the endpoint methods below index urlList
    /// directly instead, which throws KeyNotFoundException for a missing key.
    /// </summary>
    public string getUrl(API_URL urlType)
    {
        if (urlList.ContainsKey(urlType))
        {
            return urlList[urlType];
        }

        return string.Empty;
    }

    public delegate void onComplete(int code, string result);

    /// <summary>
    /// 端末登録
    /// </summary>
    public void registerDevice(onComplete callback)
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        // Only a non-null parameter table makes request build a WWWForm, and a WWW given a form is
        // sent as a POST, so this single field is what turns the call into a POST.
        param.Add("dummy", "1");
        request(callback, urlList[API_URL.REGISTER_DEVICE], param);
    }

    /// <summary>
    /// ユーザー&端末登録情報取得
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="user_id"></param>
    /// <param name="device_id"></param>
    public void getUserInfo(onComplete callback, string userId, string deviceId)
    {
        
        // Parameters go into the URL through QueryString and no form is passed, so this is sent as
        // a GET.
        QueryString q = new QueryString().Add("user_id", userId).Add("device_id", deviceId);
        request(callback, urlList[API_URL.GET_USER_INFO] + q.ToString());
    }

    /// <summary>
    /// ユーザーの記録取得
    /// </summary>
    /// <param name="user_id"></param>
    /// <param name="device_id"></param>
    public void getBatchList(onComplete callback, string userId, string deviceId)
    {
        QueryString q = new QueryString().Add("user_id", userId).Add("device_id", deviceId);
        request(callback, urlList[API_URL.GET_BATCH_LIST] + q.ToString());
    }

    /// <summary>
    /// アプリ情報取得
    /// </summary>
    public void appData(onComplete callback)
    {
        request(callback, urlList[API_URL.APP_DATA]);
    }

    /// <summary>
    /// キャンペーン情報取得
    /// </summary>
    public void campaignData(onComplete callback)
    {
        request(callback, urlList[API_URL.CAMPAIGN_DATA]);
    }

    /// <summary>
    /// 上限国データ取得
    /// </summary>
    public void countryData(onComplete callback)
    {
        request(callback, urlList[API_URL.COUNTRY_DATA]);
    }

    /// <summary>
    /// トレーニングの記録を送信
    /// </summary>
    /// <param name="user_id"></param>
    /// <param name="device_id"></param>
    /// <param name="campaign_id"></param>
    public void registerBatch(onComplete callback, string userId, string deviceId, int campaignId)
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("user_id", userId);
        param.Add("device_id", deviceId);
        // Concatenating with an empty string gives the decimal text, e.g. campaignId 12 becomes
        // "12".
        param.Add("campaign_id", "" + campaignId);
        request(callback, urlList[API_URL.REGISTER_BATCH], param);
    }

    /// <summary>
    /// 店舗情報取得
    /// </summary>
    public void shopList(onComplete callback)
    {
        request(callback, urlList[API_URL.SHOP_LIST]);
    }

    /// <summary>
    /// 端末引き継ぎトークン取得
    /// </summary>
    /// <param name="user_id"></param>
    /// <param name="device_id"></param>
    public void getDeviceModeCode(onComplete callback, string userId, string deviceId)
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("user_id", userId);
        param.Add("device_id", deviceId);
        request(callback, urlList[API_URL.GET_DEVICE_MOVE_CODE], param);
    }

    /// <summary>
    /// 端末引継ぎ処理
    /// </summary>
    /// <param name="token"></param>
    public void completeDeviceMode(onComplete callback, string token, string userId, string deviceId)
    {

        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("token", token);
        param.Add("user_id", userId);
        param.Add("device_id", deviceId);
        request(callback, urlList[API_URL.COMPLETE_DEVICE_MOVE], param);
    }

    /// <summary>
    /// キャラクター情報取得
    /// </summary>
    /// <param name="user_id"></param>
    /// <param name="device_id"></param>
    /// <param name="campaign_id"></param>
    public void getChara(onComplete callback, string userId, string deviceId, int campaignId)
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("user_id", userId);
        param.Add("device_id", deviceId);
        param.Add("campaign_id", "" + campaignId);
        request(callback, urlList[API_URL.GET_CHARA], param);
    }

    /// <summary>
    /// キャラクター情報一覧取得
    /// </summary>
    /// <param name="user_id"></param>
    /// <param name="device_id"></param>
    /// <param name="campaign_id"></param>
    ///
    public void charaList(onComplete callback, string userId, string deviceId, int campaignId)
    {
        // The same three values that getChara posts as form fields are sent here as query
        // parameters on a GET.
        QueryString q = new QueryString().Add("user_id", userId).Add("device_id", deviceId).Add("campaign_id", "" + campaignId);
        request(callback, urlList[API_URL.GET_CHARA_LIST] + q.ToString());
    }

    /// <summary>
    /// プレゼント取得チェック
    /// </summary>
    /// <param name="user_id"></param>
    /// <param name="device_id"></param>
    /// <param name="campaign_id"></param>
    public void checkPresent(onComplete callback, string userId, string deviceId, int campaignId)
    {
        QueryString q = new QueryString().Add("user_id", userId).Add("device_id", deviceId).Add("campaign_id", "" + campaignId);
        request(callback, urlList[API_URL.CHECK_PRESENT] + q.ToString());
    }

    /// <summary>
    /// プレゼント取得記録
    /// </summary>
    /// <param name="user_id"></param>
    /// <param name="device_id"></param>
    /// <param name="campaign_id"></param>
    public void deregisterPresent(onComplete callback, string userId, string deviceId, int campaignId)
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("user_id", userId);
        param.Add("device_id", deviceId);
        param.Add("campaign_id", "" + campaignId);
        request(callback, urlList[API_URL.DEREGISTER_PRESENT], param);
    }

    /// <summary>
    /// プッシュ通知トークン登録
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="user_id"></param>
    /// <param name="device_id"></param>
    /// <param name="android_gsm_code"></param>
    /// <param name="ios_device_token"></param>
    public void registerPushToken(onComplete callback, string userId, string deviceId, string androidGsmCode, string iosDeviceToken)
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("user_id", userId);
        param.Add("device_id", deviceId);
        param.Add("android_gsm_code", androidGsmCode);
        param.Add("ios_device_token", iosDeviceToken);
        request(callback, urlList[API_URL.REGISTER_PUSH_TOKEN], param);
    }

    /// <summary>
    /// Overload for requests with no parameters; passing null means no form is built, so the
    /// request is a GET.
    /// </summary>
    public void request(onComplete callback, string url)
    {
        request(callback, url, null);
    }

    /// <summary>
    /// Builds an optional POST form from queries, makes .json addresses unique, then starts
    /// _request as a coroutine, so this returns before the response arrives and the callback runs
    /// later.
    /// </summary>
    public void request(onComplete callback, string url, Dictionary<string, string> queries)
    {
        WWWForm form = null;

        //キー情報
        if (queries != null)
        {
            form = new WWWForm();
            foreach (KeyValuePair<string, string> item in queries)
            {
                form.AddField(item.Key, item.Value);
            }
        }

        //ファイル名がjsonだったら、時間を設定して、常に最新を確認するように
        if (url.IndexOf(".json") != -1)
        {
            // Random.Next gives a non-negative int, so app_data.json becomes e.g.
            // app_data.json?t=184467, and any cache between app and server sees a new address on
            // each call.
            System.Random rand = new System.Random();
            url = url + "?t=" + rand.Next();
        }

        //リクエスト処理
        StartCoroutine(_request(callback, url, form));
    }

    //リクエスト処理
    IEnumerator _request(onComplete callback, string url, WWWForm form)
    {

        Debug.Log("WWW url : " + url);
        // The using block disposes the WWW when the coroutine ends, including on the early yield
        // break.
        using (WWW www = (form == null) ? new WWW(url) : new WWW(url, form))
        {
            // Suspends the coroutine until the download completes or fails.
            yield return www;

            // 500 marks that no status has been read yet; it is changed to 200 below on success.
            int code = 500;

            if (www.responseHeaders.ContainsKey("STATUS"))
            {
                string status = www.responseHeaders["STATUS"];
                // A header like "HTTP/1.1 404 Not Found" splits on spaces into "HTTP/1.1", "404",
                // and so on, so arr[1] gives 404; if that part is not a number, TryParse sets code
                // to 0.
                string[] arr = status.Split(' ');
                int.TryParse(arr[1], out code);
            }

            //エラー
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("WWW error : " + www.error);

                if (isErrorDialog == true)
                {
                    var param = new Dictionary<string, object>();
                    param.Add("callback", callback);
                    param.Add("url", url);
                    param.Add("form", form);
                    // The dictionary carries the failed request's callback, url and form along
                    // with the alert.
                    Singleton<Controller>.Instance.showErrorAlert(RetryRequest, param, ErrorAlertView.ERROR_ALERT_CODE.CONNECT_ERROR);
                }

                // The caller still gets the callback with the error text, and yield break then
                // skips all JSON handling.
                callback(code, www.error);

                yield break;
            }

            Debug.Log("WWW text : " + www.text);
            // A success closes any alert left open by an earlier failed request.
            Singleton<Controller>.Instance.closeErrorAlert();

            // code is 500 here either when no STATUS header was read or when the header itself
            // said 500, and both are reported to the caller as 200.
            if (code == 500)
            {
                code = 200;
            }

            // The as-cast leaves json null when the body is not a JSON object.
            Dictionary<string, object> json = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
            // Status 400 with error_code 5 asks PlayerData to check the user, and a true result
            // shows the DATA_RESET alert whose action is RetryRequest.
            if (PlayerData.getInt(json, "status") == 400 && PlayerData.getInt(json, "error_code") == 5)
            {
                Singleton<PlayerData>.Instance.checkUserStatus((bool result) =>
                {
                    if (result == true)
                    {
                        Singleton<Controller>.Instance.showSuccessAlert(RetryRequest, null, ErrorAlertView.ERROR_ALERT_CODE.DATA_RESET);
                    }
                });
            }
            else if (PlayerData.getInt(json, "status") == 500 && PlayerData.getInt(json, "error_code") == 99)
            {
                // Status 500 with error_code 99 checks the campaign: NEW_CAMPAIGN is shown only
                // when the check reports no match (checkCampaignId gives true for the same id).
                Singleton<PlayerData>.Instance.checkCampaignId((bool result) =>
                {
                    if (result == false)
                    {
                        Singleton<Controller>.Instance.showSuccessAlert(RetryRequest, null, ErrorAlertView.ERROR_ALERT_CODE.NEW_CAMPAIGN);
                    }
                });
            }

            // Runs for every response that gets this far, whether or not one of the checks above
            // fired; those checks only add alerts.
            callback(code, www.text);
        }
    }

    /// <summary>
    /// Action given to every alert raised above: it resets the app through Controller.ResetApp,
    /// then yields a single frame.
    /// </summary>
    public IEnumerator RetryRequest(Dictionary<string, object> param)
    {
        Singleton<Controller>.Instance.ResetApp();
        yield return null;
    }

}
