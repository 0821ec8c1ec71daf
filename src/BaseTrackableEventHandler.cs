/*
 * Drives a Vuforia marker's lifecycle. A found status asks PlayerData to check asset bundles,
 * which either shows an alert or begins tracking. Update then waits for the target's opacity
 * animation to finish before revealing the marker's content and calling StartedTracking. A lost
 * status is held back by a shared timer unless nonThreshold is set, and OnTrackingLost undoes the
 * setup and calls EndedTracking. Static fields keep one handler current and share the pending-loss
 * state across all handlers.
 */
using UnityEngine;

public class BaseTrackableEventHandler : MonoBehaviour, Vuforia.ITrackableEventHandler {

    private Vuforia.TrackableBehaviour mTrackableBehaviour;
    /// <summary>
    /// Set through each subclass's typed controller property; OnTrackingFound parents it under this
    /// marker and OnTrackingLost moves it back to this marker's parent and deactivates it.
    /// </summary>
    protected MonoBehaviour _controller;

    private Controller mainController;

    protected bool isTracking;
    protected bool isCheckBadge = true;
    /// <summary>
    /// Static, so a pending loss recorded by any handler is shared; while it is true, the Update of
    /// any tracking handler ends tracking once the threshold has passed.
    /// </summary>
    protected static bool isTrackLost;

    /// <summary>
    /// The handler that last found its marker; a new find calls OnTrackingLost on the previous one,
    /// so only one marker stays active.
    /// </summary>
    protected static BaseTrackableEventHandler currentTrakingHandler;
    public bool isEnabledTracking = true;

    public bool nonThreshold = false;

    private static float time;
    private static float prevTime;
    /// <summary>
    /// Loss delay in seconds, 1/0.6 ≈ 1.67: a marker lost at Time.time 10.0 is ended by the first
    /// Update after 11.67 unless it is found again first.
    /// </summary>
    private static float threshold = 1.0f/0.6f;

    void Start()
    {
        mTrackableBehaviour = GetComponent<Vuforia.TrackableBehaviour>();
        if (mTrackableBehaviour) {
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }
    }
		
	void OnEnable() {
		if (mainController == null) {
			mainController = Singleton<Controller>.Instance;
		}
		isTracking = false;
	}

	// Update is called once per frame
	void Update () {
        if (mainController == null)
        {
            mainController = Singleton<Controller>.Instance;
        }
        if ( mainController != null ){
            if (isTracking == true)
            {
                if ( isTrackLost == true ){
                    if( (Time.time - time) > threshold ){
                        OnTrackingLost();
                    }
                }
                Animator animator = mainController.target.GetComponent<Animator>();
                if (animator != null)
                {
                    AnimatorStateInfo animationState = animator.GetCurrentAnimatorStateInfo(0);
                    // Fires once the opacity state has played past its end (normalizedTime above
                    // 1); hiding the target below makes activeSelf false, so this block runs once
                    // per fade.
                    if (mainController.target.activeSelf && animationState.IsName ("02_CHCA_target_opacity") && animationState.normalizedTime > 1.0f) {
                        RenderEnabled(true);
                        _controller.gameObject.SetActive(true);
                        mainController.target.GetComponent<Animator>().SetBool("opacity", false);
                        mainController.target.SetActive(false);
                         
                        TopMenuListViewController topMenuController =  mainController.topView.GetComponent<TopMenuListViewController>();
                        topMenuController.CloseMenu();
                        mainController.topView.SetActive(false);
                        
                        StartedTracking();
                    }
                }
            }
        }
	}

	#region PUBLIC_METHODS

	/// <summary>
	/// Implementation of the ITrackableEventHandler function called when the
	/// tracking state changes.
	/// </summary>
	public void OnTrackableStateChanged(
		Vuforia.TrackableBehaviour.Status previousStatus,
		Vuforia.TrackableBehaviour.Status newStatus) {
            // When isEnabledTracking is false, every status change is ignored.
            if ( isEnabledTracking == true ){


            if (newStatus == Vuforia.TrackableBehaviour.Status.DETECTED ||
                newStatus == Vuforia.TrackableBehaviour.Status.TRACKED ||
                newStatus == Vuforia.TrackableBehaviour.Status.EXTENDED_TRACKED)
            {
                OnTrackingFound();
            }
            else {
                if ( nonThreshold == true ){
                    OnTrackingLost();
                }else{
                    // Only the first lost report starts the timer, so repeated lost statuses don't
                    // push the deadline back; a later find clears isTrackLost and cancels it.
                    if( isTrackLost == false ){
                        time = Time.time;
                        isTrackLost = true;
                    }
                }
            }
		}
	}

	#endregion // PUBLIC_METHODS

	#region PRIVATE_METHODS
	protected void OnTrackingFound() {
        isTrackLost = false;

		if(_controller != null) {
			_controller.gameObject.transform.parent = this.transform;
		}

        if ( currentTrakingHandler != null && currentTrakingHandler != this ){
            currentTrakingHandler.OnTrackingLost();
        }
		currentTrakingHandler = this;
		mainController.isLockTracking = true;
		mainController.currentCOSId = 1;

        Singleton<PlayerData>.Instance.checkAssetBundle(delegate(bool result)
			{
            if ( mainController == null ){
                mainController = Singleton<Controller>.Instance;
            }
            if ( mainController != null ){
                // True ends the find here: tracking is unlocked, the target hidden and a
                // new-campaign alert offered with ApiManager's retry; false goes on to tracking.
                if (result)
                {
                    mainController.isLockTracking = false;
                    mainController.target.SetActive(false);
                    mainController.showSuccessAlert(Singleton<ApiManager>.Instance.RetryRequest, null, ErrorAlertView.ERROR_ALERT_CODE.NEW_CAMPAIGN);
                }
                else
                {
                    // With isCheckBadge the batch registration runs; otherwise the opacity bool
                    // starts the target fade that Update watches for.
                    if (isCheckBadge)
                    {
                        Singleton<PlayerData>.Instance.registerBatch(Singleton<Controller>.Instance.registerBatchComplete);
                        isTracking = true;
                    }
                    else
                    {
                        mainController.target.GetComponent<Animator>().SetBool("opacity", true);
                        isTracking = true;
                    }
                    mainController.isTracking = true;
                }
			}
        });
        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
	}

    private void RenderEnabled( bool isEnabled ) {
        // Renderers
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(isEnabled);
        Collider[] colliderComponents = GetComponentsInChildren<Collider>(isEnabled);
			
		// Enable rendering:
		foreach (Renderer component in rendererComponents) {
			component.enabled = isEnabled;
		}
			
		// Enable colliders:
		foreach (Collider component in colliderComponents) {
			component.enabled = isEnabled;
		}
    }

	protected void OnTrackingLost() {
		// Teardown runs only for a handler that is tracking; renderers are hidden in every case.
		if (isTracking)
		{
            isTrackLost = false;
            if ( mainController == null ){
                mainController = Singleton<Controller>.Instance;
            }
            if ( mainController != null ){
                // isDontActiveMenu suppresses reopening the top menu once, since the flag is
                // cleared right after.
                if (!mainController.isDontActiveMenu())
                {
                    mainController.topView.SetActive(true);
                }
                mainController.DontActiveMenu(false);
            }
			EndedTracking();
			if(_controller != null) {
				_controller.gameObject.transform.parent = this.transform.parent;
				_controller.gameObject.SetActive(false);
			}
			mainController.isTracking = false;
            isTracking = false;
			mainController.currentCOSId = 0;
		}
        RenderEnabled(false);
        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
	}

    /// <summary>
    /// Hook called from Update after the fade completes, once renderers and the controller are
    /// active.
    /// </summary>
    protected virtual void StartedTracking(){
	}
	
	/// <summary>
	/// Hook called from OnTrackingLost before the controller is detached and deactivated.
	/// </summary>
	protected virtual void EndedTracking() {
	}

	#endregion // PRIVATE_METHODS
}
