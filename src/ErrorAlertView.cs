/*
 * Drives a shared alert view. setAlertImage stores an OK callback and its parameter, asks
 * LangPatch to replace the alert strings for the given code, and switches the layout to one of
 * three forms: a single OK button, a two-button row with a retry button, or a two-button row with
 * an arithmetic question. onClickButton runs the stored callback as a coroutine on this component
 * and then hides the view. checkForm compares the typed answer with the question chosen in
 * setAlertImage. On Android, Back or Menu routes to the Controller's error or cancel callback,
 * depending on which button row is visible.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;

public class ErrorAlertView : MonoBehaviour 
{
    /// <summary>
    /// Alert callbacks are coroutines that receive the parameter dictionary passed to
    /// setAlertImage.
    /// </summary>
    public delegate IEnumerator Callback(Dictionary<string, object> param);

    public enum ERROR_ALERT_CODE
    {
        SUCCESS = 0,
        CONNECT_ERROR,
        MATCH_ERROR,
        NEW_CAMPAIGN,
        DATA_RESET,
        NEW_APP,
        OPEN_BROWER,
        OPEN_MAIL,
        PARENT_CHECK_ERROR,
        APP_QUIT
    };

    private const string BasePath = "Image/";

	[SerializeField]
	private Image alertTextImage;
	[SerializeField]
	private Image retryTextImage;

    public GameObject OKButton;
    public GameObject OKCancelButton;
    public Text FormulaText;
    public InputField FormulaResult;

    /// <summary>
    /// This field is static, so every ErrorAlertView shares one callback, and the latest
    /// setAlertImage call on any instance replaces it.
    /// </summary>
    private static Callback callback;
    private Dictionary<string, object> param;

    bool isPageClosed = false;

    /// <summary>
    /// Starts empty and is filled by the calcFormulas getter on first use.
    /// </summary>
    private Dictionary<string, int> _calcFormulas = new Dictionary<string, int>();
    private Dictionary<string, int> calcFormulas
    {
        get
        {
            // The four fixed questions are added only while the dictionary is empty, so repeated
            // reads add no duplicates; assigning an empty dictionary through the setter makes the
            // next read refill it.
            if (_calcFormulas.Count == 0) {
                _calcFormulas.Add("9＋8＝", 17);
                _calcFormulas.Add("12×3＝", 36);
                _calcFormulas.Add("6×8＝", 48);
                _calcFormulas.Add("14＋7＝", 21);
            }
            return _calcFormulas;
        }
        set
        {
            _calcFormulas = value;
        }
    }

    /// <summary>
    /// Holds the question in use. Only the browser or mail layout sets it; before that it keeps its
    /// default, with a null key and a value of 0.
    /// </summary>
    private KeyValuePair<string, int> calcForm = new KeyValuePair<string, int>();
	// Use this for initialization
	void Start () 
	{
	}

    void OnEnable()
    {
        this.isPageClosed = false;

    }
	
	// Update is called once per frame
	void Update () 
	{
        // isPageClosed is cleared only in OnEnable, so once it is set the chosen Controller
        // callback is called on every frame while this view stays active.
        if (this.isPageClosed)
        {
            // With no visible two-button row, the Back key acts like OK; otherwise it acts like
            // cancel.
            if (this.OKCancelButton == null || !this.OKCancelButton.activeSelf)
            {
                Singleton<Controller>.Instance.ErrorCallback();
            }
            else
            {
                Singleton<Controller>.Instance.CancelCallback();
            }
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyUp(KeyCode.Menu) || Input.GetKeyUp(KeyCode.Escape))
            {
                this.isPageClosed = true;
            }
        }
	
	}


    public void setAlertImage(Callback okCallback, Dictionary<string, object> dataParam, ERROR_ALERT_CODE code)
    {
        // The callback is replaced before the layout is built, so onClickButton uses the callback
        // from the most recent call.
        callback = okCallback;
        this.param = dataParam;
        string resource = string.Empty;
        
        switch (code) {
            case ERROR_ALERT_CODE.CONNECT_ERROR :
                resource = "a";
                LangPatch.ReplaceAlertStrings(LangPatch.eAlertMsg.CONNECT_ERROR);
                break;

            case ERROR_ALERT_CODE.MATCH_ERROR :
                resource = "b";
                LangPatch.ReplaceAlertStrings(LangPatch.eAlertMsg.MATCH_ERROR);
                break;

            case ERROR_ALERT_CODE.SUCCESS:
                resource = "c";
                LangPatch.ReplaceAlertStrings(LangPatch.eAlertMsg.SUCCESS);
                break;

            case ERROR_ALERT_CODE.NEW_CAMPAIGN:
                resource = "d";
                LangPatch.ReplaceAlertStrings(LangPatch.eAlertMsg.NEW_CAMPAIGN);
                break;

            case ERROR_ALERT_CODE.DATA_RESET :
                resource = "e";
                LangPatch.ReplaceAlertStrings(LangPatch.eAlertMsg.DATA_RESET);
                break;

            case ERROR_ALERT_CODE.NEW_APP :
                resource = "f";
                LangPatch.ReplaceAlertStrings(LangPatch.eAlertMsg.NEW_APP);
                break;

            case ERROR_ALERT_CODE.OPEN_BROWER:
                resource = "g";
                LangPatch.ReplaceAlertStrings(LangPatch.eAlertMsg.OPEN_BROWER);
                break;

            case ERROR_ALERT_CODE.OPEN_MAIL:
                resource = "h";
                LangPatch.ReplaceAlertStrings(LangPatch.eAlertMsg.OPEN_MAIL);
                break;

            case ERROR_ALERT_CODE.PARENT_CHECK_ERROR:
                resource = "i";
                LangPatch.ReplaceAlertStrings(LangPatch.eAlertMsg.PARENT_CHECK_ERROR);
                break;

            case ERROR_ALERT_CODE.APP_QUIT:
                resource = "j";
                LangPatch.ReplaceAlertStrings(LangPatch.eAlertMsg.APP_QUIT);
                break;

        }
        Debug.Log(resource);
        // Parental check failure: the two-button row shows its retry button instead of its OK
        // button, the question is hidden, and the retry text image replaces the alert image.
        if (code == ERROR_ALERT_CODE.PARENT_CHECK_ERROR)
        {
            if (this.OKButton != null) this.OKButton.SetActive(false);

            if (this.OKCancelButton != null)
            {
                OKCancelButton.SetActive(true);
                if (OKCancelButton.transform.FindChild("RetryButton") != null)
                {
                    OKCancelButton.transform.FindChild("RetryButton").gameObject.SetActive(true);
                }
                if (OKCancelButton.transform.FindChild("OKButton") != null)
                {
                    OKCancelButton.transform.FindChild("OKButton").gameObject.SetActive(false);
                }
            }

            if (this.FormulaText != null) this.FormulaText.gameObject.SetActive(false);
            if (this.FormulaResult != null) this.FormulaResult.gameObject.SetActive(false);

            if (this.retryTextImage != null) this.retryTextImage.gameObject.SetActive(true);
            if (this.alertTextImage != null) this.alertTextImage.gameObject.SetActive(false);
        }
        else if(code == ERROR_ALERT_CODE.OPEN_BROWER || code == ERROR_ALERT_CODE.OPEN_MAIL)
        {
            if (this.OKButton != null) this.OKButton.SetActive(false);

            if (this.OKCancelButton != null)
            {
                OKCancelButton.SetActive(true);
                if (OKCancelButton.transform.FindChild("RetryButton") != null)
                {
                    OKCancelButton.transform.FindChild("RetryButton").gameObject.SetActive(false);
                }
                if (OKCancelButton.transform.FindChild("OKButton") != null)
                {
                    OKCancelButton.transform.FindChild("OKButton").gameObject.SetActive(true);
                }
            }

            // Random.Range with int bounds excludes the upper bound, so index runs from 0 to 3 for
            // the four questions. The keys are copied into an array so one can be picked by
            // position.
            int index = UnityEngine.Random.Range(0, calcFormulas.Count);
            string[] keys = new string[calcFormulas.Keys.Count];
            calcFormulas.Keys.CopyTo(keys, 0);
            string key = keys[index];
            // The chosen question and its answer are kept together. For example, if the key is
            // 12×3＝, the stored answer is 36.
            calcForm = new KeyValuePair<string,int>(key,calcFormulas[key]);

            if (this.FormulaText != null) { this.FormulaText.gameObject.SetActive(true); this.FormulaText.text = calcForm.Key; }
            if (this.FormulaResult != null) { this.FormulaResult.gameObject.SetActive(true); this.FormulaResult.text = string.Empty; }
            
            if (this.retryTextImage != null) this.retryTextImage.gameObject.SetActive(false);
            if (this.alertTextImage != null) this.alertTextImage.gameObject.SetActive(true);
       
        }
        else
        {
            // Every other code uses the single OK button and hides the two-button row and the
            // question.
            if (this.OKButton != null) this.OKButton.SetActive(true);
        
            if (this.OKCancelButton != null)
            {
                OKCancelButton.SetActive(false);
                if (OKCancelButton.transform.FindChild("RetryButton") != null)
                {
                    OKCancelButton.transform.FindChild("RetryButton").gameObject.SetActive(false);
                }
                if (OKCancelButton.transform.FindChild("OKButton") != null)
                {
                    OKCancelButton.transform.FindChild("OKButton").gameObject.SetActive(true);
                }
            }

            if (this.FormulaText != null) this.FormulaText.gameObject.SetActive(false);
            if (this.FormulaResult != null) this.FormulaResult.gameObject.SetActive(false);

            if (this.retryTextImage != null) this.retryTextImage.gameObject.SetActive(false);
            if (this.alertTextImage != null) this.alertTextImage.gameObject.SetActive(true);
        }
    }

    public void onClickButton()
    {
        Debug.Log("send callback" + this.param);
        // The coroutine is started before the view is deactivated, because Unity cannot start a
        // coroutine on an inactive object.
        StartCoroutine(callback(this.param));
        this.gameObject.SetActive(false);
    }

    public bool checkForm()
    {
        // FormulaResult must be assigned, since it is read here without a null check.
        string text = this.FormulaResult.text;
        int inputValue = 0;
        
        // Empty or non-numeric input fails TryParse and returns false. For the question 12×3＝,
        // typing 36 returns true and 35 returns false.
        if (int.TryParse(text, out inputValue) && calcForm.Value == inputValue )
        {
            return true;
        }
        return false;
    }
}
