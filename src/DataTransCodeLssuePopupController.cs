/*
 * Fetches a device transfer code from the server when enabled, shows it in a field, and lets the
 * player copy it to the clipboard or send it by mail. OnEnable starts the request through
 * ApiManager with the user and device ids. The callback fills the field and hides the cover only
 * when both the HTTP code and the JSON status are 200. Mail goes through a parental alert, and the
 * isOpen and t pair keeps that alert from being reopened until a quarter second after it closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using MiniJSON;

public class DataTransCodeLssuePopupController : MonoBehaviour {

    public GameObject lssueField;
    public GameObject cover;

    /// <summary>
    /// Stays empty until a request succeeds, so copying or mailing before then uses an empty code.
    /// </summary>
    string deviceCode =string.Empty;

    float t = 0;
    bool  isOpen = false;

    bool isPageClosed = false;
	// Use this for initialization

    void OnEnable()
    {

        this.isPageClosed = false;

        Singleton<Controller>.Instance.isOtherPopupShow = true;

        // Resets the lock, so a state left over from an earlier opening does not block the mail
        // button.
        t = 0;
        isOpen = false;

        ApiManager.onComplete callback = delegate (int code, string result) {
            Debug.Log("WWW Result : " + result);
            if (code == 200)
            {
                Dictionary<string, object> dic = Json.Deserialize(result) as Dictionary<string, object>;
                if (dic != null)
                {
                    int status = PlayerData.getInt(dic, "status");
                    // A non-200 status is handed to PlayerData.responseError. An HTTP code other
                    // than 200, or a body that is not a JSON object, is ignored and leaves the
                    // cover shown.
                    if (status == 200)
                    {
                        this.deviceCode = dic["token"].ToString();
                        Debug.Log("token:" + this.deviceCode);
                        // Both the displayed text component and the field's own text are set to
                        // the token.
                        lssueField.GetComponent<InputField>().textComponent.text = this.deviceCode;
                        lssueField.GetComponent<InputField>().text= this.deviceCode;
                        this.cover.SetActive(false);
                    }
                    else
                    {
                        Singleton<PlayerData>.Instance.responseError(status, dic);
                    }
                }
            }
        };

        Singleton<ApiManager>.Instance.getDeviceModeCode(callback, Singleton<PlayerData>.Instance.UserId, Singleton<PlayerData>.Instance.DeviceId);
    }

    void OnDisable()
    {
        Singleton<Controller>.Instance.isOtherPopupShow = false;
    }

	void Update () {
        // Example: cancel runs at Time.time 10.0 and sets t; on the first frame after 10.25,
        // isOpen and t are cleared and SendToMail works again. While t is 0, the lock is not
        // released here.
        if(t!=0 && (Time.time - t > 0.25f) && isOpen)
        {
            isOpen = false;
            t = 0;
        }

        if (isPageClosed)
        {
            Button button = transform.FindChild("CloseButton").GetComponent<Button>();
            button.onClick.Invoke();
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyUp(KeyCode.Menu) || Input.GetKeyUp(KeyCode.Escape))
            {
                GameObject uiCamera = GameObject.Find("UICamera").gameObject;
                // Back or Menu is ignored while the parental alert is active, so the same key
                // press does not also close this popup.
                if (!uiCamera.transform.FindChild("ViewList/ParentAlertView").gameObject.activeSelf )
                {
                    isPageClosed = true;
                }
            }
        }
	}

    public void CopyToClipboard()
    {
        GoogleAnalyticsV3.getInstance().LogEvent(new EventHitBuilder()
                                                 .SetEventCategory("Tap")
                                                 .SetEventAction("/change/code_publish/copy"));
        UniClipboard.value = this.deviceCode;
    }

    public void SendToMail()
    {
        GameObject uiCamera = GameObject.Find("UICamera").gameObject;
        // isOpen is set before the alert is shown, so further taps open no second alert until
        // Update clears the lock.
        if (!uiCamera.transform.FindChild("ViewList/ParentAlertView").gameObject.activeSelf && !isOpen)
        {
            isOpen = true;
            Singleton<Controller>.Instance.showParentalAlert(this.openUrl, this.cancel, null, ErrorAlertView.ERROR_ALERT_CODE.OPEN_MAIL);
        }
    }

    IEnumerator openUrl(Dictionary<string, object> param)
    {
        GoogleAnalyticsV3.getInstance().LogEvent(new EventHitBuilder()
                                                 .SetEventCategory("Tap")
                                                 .SetEventAction("/change/code_publish/mail"));
        string email = string.Empty;
        // Subject and body are URL-escaped before being joined into the mailto link; the recipient
        // is left empty.
        string subject = WWW.EscapeURL("移行用コード送信");
        string body    = WWW.EscapeURL(this.deviceCode);
        Application.OpenURL("mailto:" + email +  "?subject=" + subject + "&body=" + body);

        Singleton<Controller>.Instance.closeSuccessAlert();
        // Records when the alert finished, so Update releases the isOpen lock 0.25 seconds later.
        t = Time.time;
        yield return null;
    }
    IEnumerator cancel(Dictionary<string, object> param)
    {
        t = Time.time;
        yield return null;
    }



}
