/*
 * Coordinates moves between views and handles the Android back key. The static isMoving flag
 * blocks any second move across all views until TriggerViewClose or TrigegerViewOpen is called or
 * a view is disabled. Update acts on those triggers: after a close reached through a back move, it
 * deactivates this view. The back key presses ReturnButton when the view has a nextView. On
 * TopMenuListView it closes the open menu or quits, and on any other view it quits.
 */
using UnityEngine;
using UnityEngine.UI;

public class ViewSelector : MonoBehaviour
{
    public static bool isMoving {
        get { return _isMoving; }
        set { _isMoving = value; }
    }
    /// <summary>
    /// Being static, the lock is shared by every view, so only one move runs at a time.
    /// </summary>
    private static bool _isMoving = false;
    private bool isViewClose = false;
    private bool isViewOpen = false;
	public GameObject prevView = null;
    public GameObject nextView = null;

    private Animator anim {
        get {
            if (_anim == null) {
                _anim = GetComponent <Animator>();
            }
            return _anim;
        }
    }
    private Animator _anim;

	// Use this for initialization
	void Start () {
	}
    	
	// Update is called once per frame
	void Update () {
        if (isViewClose) {
            Debug.Log("isViewClose");
            isMoving = false;
            isViewClose = false;
            // Only a view left through onClickButtonPrevView has prevView set, so only that view
            // is turned off once its close finishes.
            if (prevView != null) {
                prevView = null;
                this.gameObject.SetActive(false);
            }
        }
        if (isViewOpen) {
            Debug.Log("isViewOpen");
            isMoving = false;
            isViewOpen = false;
        }
        if (Application.platform == RuntimePlatform.Android && !isMoving) {
            if (Input.GetKeyUp(KeyCode.Menu) || Input.GetKeyUp(KeyCode.Escape)) {
                Debug.Log("gameObject" + gameObject);
                if (anim != null) {
                    // The back key is ignored unless the view is idle in "OpenedIdle" and no alert
                    // is showing.
                    if (!anim.GetCurrentAnimatorStateInfo(0).IsName("OpenedIdle") ||
                        Singleton<Controller>.Instance.CheckShowAlertView()) {
                        return;
                    }
                }
                Debug.Log("nextView" + nextView);
                if (nextView != null) {
                    Debug.Log("onClickButtonPrevView");
                    // The back key acts exactly like pressing the return button.
                    Button button = transform.FindChild("ReturnNavBar/ReturnButton").GetComponent<Button>();
                    button.onClick.Invoke();
                } else if (gameObject.name.Equals("TopMenuListView")) {
                    if (gameObject.GetComponent<TopMenuListViewController>().isOpen) {
                        Debug.Log("CloseMenu");
                        gameObject.GetComponent<TopMenuListViewController>().OpenCloseMenu();
                    } else {
                        Debug.Log("Quit");
                        Application.Quit();
                    }
                } else {
                    Debug.Log("Quit");
                    Application.Quit();
                }
            }
        }
    }

    void OnDisable () {
        Debug.Log("OnDisable");
        // Clearing the lock here keeps a view disabled mid-move from blocking every later move.
        isMoving = false;
    }

    public void onClickButtonPrevView (GameObject prev) {
        if (isMoving) {
            return;
        }
        Debug.Log("onClickButtonPrevView");
        isMoving = true;
        // The current view plays Close while the previous view plays Show.
        GetComponent <ViewAnimation>().PrevMoveTo(prev);
        prevView = prev;
        prev.GetComponent<ViewAnimation>().PrevMoveFrom();
    }

    public void onClickButtonNextView (GameObject next) {
        if (isMoving) {
            return;
        }
        Debug.Log("onClickButtonNextView");
        isMoving = true;
        GetComponent <ViewAnimation>().NextMoveTo();
        // The current view hides, and the next view opens and records this view as its nextView.
        next.GetComponent<ViewAnimation>().NextMoveFrom(this.gameObject);
    }

    public void TriggerViewClose() {
        Debug.Log("TriggerViewClose");
        isViewClose = true;
        isMoving = false;
    }

    public void TrigegerViewOpen() {
        Debug.Log("TrigegerViewOpen");
        isViewOpen = true;
        isMoving = false;
    }
}
