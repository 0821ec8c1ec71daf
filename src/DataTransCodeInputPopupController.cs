/*
 * Lets the player type a transfer code, submits it to PlayerData.completeDeviceMode, and reports
 * the result through the Controller's success or error alert. While enabled it marks another popup
 * as shown on the Controller, and it clears that mark on disable. Closing goes through the popup's
 * own CloseButton: the Android Back or Menu key sets a flag, and Update then invokes that button's
 * click handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class DataTransCodeInputPopupController : MonoBehaviour {

    public InputField codeInputField;
    float t = 0;
    bool isOpen = false;
    string code = string.Empty;
    bool isPageClosed = false;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        // The flag is cleared only in OnEnable, so once it is set the CloseButton click is invoked
        // on every frame while this object stays active.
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
                // The popup is not closed while either alert view is showing, so a Back press over
                // an alert leaves this popup in place.
                if (!uiCamera.transform.FindChild("ViewList/SuccessAlertView").gameObject.activeSelf
                    && !uiCamera.transform.FindChild("ViewList/ErrorAlertView").gameObject.activeSelf)
                {
                    isPageClosed = true;
                }
            }
        }
	}

    void OnEnable()
    {
        Singleton<Controller>.Instance.isOtherPopupShow = true;
        // Reset on each opening, so a close request from an earlier opening does not close the
        // popup straight away.
        this.isPageClosed = false;
        
    }

    void OnDisable()
    {
        Singleton<Controller>.Instance.isOtherPopupShow = false;
    }

    public void SendTransCode()
    {
    }

    public void SetCode(InputField field)
    {
    }

    public void DoneInputTransCode()
    {
        // Each completion logs a tap event first and then picks an alert: SUCCESS shows the
        // success alert, ERROR_OTHER the match error, and ERROR_NETWORK or any other result the
        // connection error.
        PlayerData.notify callback = delegate(PlayerData.RESULT_CODE result) {
            GoogleAnalyticsV3.getInstance().LogEvent (new EventHitBuilder()
                                                      .SetEventCategory("Tap")
                                                      .SetEventAction("/change/code_publish/"));
            Debug.Log("WWW Result : " + result);
            switch (result)
            {
                case PlayerData.RESULT_CODE.SUCCESS:
                    {
                        Singleton<Controller>.Instance.showSuccessAlert(this.codeSuccess, null, ErrorAlertView.ERROR_ALERT_CODE.SUCCESS);
                        break;
                    }
                case PlayerData.RESULT_CODE.ERROR_NETWORK:
                default:
                    {
                        Singleton<Controller>.Instance.showErrorAlert(this.codeError, null, ErrorAlertView.ERROR_ALERT_CODE.CONNECT_ERROR);
                        break;
                    }

                case PlayerData.RESULT_CODE.ERROR_OTHER:
                    {
                        Singleton<Controller>.Instance.showErrorAlert(this.codeError, null, ErrorAlertView.ERROR_ALERT_CODE.MATCH_ERROR);
                        break;
                    }

            }

        };

       
        // The field text is sent as typed, with no trimming or empty check here; the result
        // arrives later through the callback above.
        Singleton<PlayerData>.Instance.completeDeviceMode(callback, this.codeInputField.text);
    }

    /// <summary>
    /// Alert callback: it waits one frame, then asks the Controller to close the error alert;
    /// codeSuccess does the same for the success alert.
    /// </summary>
    IEnumerator codeError(Dictionary<string, object> param)
    {
        yield return null;
        Singleton<Controller>.Instance.closeErrorAlert();
    }

    IEnumerator codeSuccess(Dictionary<string, object> param)
    {
        yield return null;
        Singleton<Controller>.Instance.closeSuccessAlert();
    }
}
