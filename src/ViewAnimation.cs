/*
 * Runs a view's open, hide, show and close transitions through Animator triggers and gives the
 * neighbouring view to the ViewSelector on the same object. ViewSelector pairs a "To" call on the
 * current view with a "From" call on the target view. Animations run only when the controller is
 * named "ViewAnimation"; otherwise the view is simply turned off or on. The current state is saved
 * on pause and restored on resume.
 */
using UnityEngine;
using UnityEngine.UI;

public class ViewAnimation : MonoBehaviour
{
    /// <summary>
    /// The component is looked up on first use and cached.
    /// </summary>
    private ViewSelector vs {
        get {
            if (_vs == null) {
                _vs = GetComponent<ViewSelector>();
            }
            return _vs;
        }
    }

    public GameObject obj;
    private ViewSelector _vs;

    private Animator anim {
        get {
            if (_anim == null) {
                _anim = GetComponent <Animator>();
            }
            return _anim;
        }
    }

    private Animator _anim;

    private int animNameHash;
    // Use this for initialization
    void Start () {
    }
        
    // Update is called once per frame
    void Update () {
    }

    public void NextMoveTo () {
        // Hide fires only from the "OpenedIdle" state; in any other state the call does nothing.
        if (anim != null && anim.runtimeAnimatorController.name.Equals("ViewAnimation")) {
            if (anim.GetCurrentAnimatorStateInfo(0).IsName("OpenedIdle")) {
                anim.SetTrigger("Hide");
            }
        } else {
            this.gameObject.SetActive(false);
        }
    }

    public void NextMoveFrom (GameObject next) {
        // The target stores the view it came from, and ViewSelector uses that to route the back
        // key to ReturnButton.
        vs.nextView = next;
        this.gameObject.SetActive(true);
        if (anim != null && anim.runtimeAnimatorController.name.Equals("ViewAnimation")) {
            anim.SetTrigger("Open");
        } else {
            this.gameObject.SetActive(true);
        }
    }

    public void PrevMoveTo (GameObject prev) {
        vs.prevView = prev;
        // Unlike the other methods, this sets its trigger without checking the controller name.
        anim.SetTrigger("Close");
    }

    public void PrevMoveFrom () {
        if (anim != null && anim.runtimeAnimatorController.name.Equals("ViewAnimation")) {
            // "OpenedIdle 0" is a separate state from "OpenedIdle", so Show and Hide each fire
            // only from their own idle state.
            if (anim.GetCurrentAnimatorStateInfo(0).IsName("OpenedIdle 0")) {
                anim.SetTrigger("Show");
            }
        }
    }

    void OnApplicationPause (bool pauseStatus)
    {
        Debug.Log("pauseStatus is " + pauseStatus);
        if (anim == null) return;

        if (pauseStatus == true) {
            animNameHash = anim.GetCurrentAnimatorStateInfo(0).nameHash;
        } else {
            // Pending triggers are cleared so that none fires late after resume.
            anim.ResetTrigger("Hide");
            anim.ResetTrigger("Open");
            anim.ResetTrigger("Show");
            anim.ResetTrigger("Close");

            // A saved hash of 0 means no state has been recorded yet, so nothing is replayed.
            if (anim.GetCurrentAnimatorStateInfo(0).nameHash != animNameHash && animNameHash != 0) {
                anim.Play(animNameHash);
            }
        }
    }
}
