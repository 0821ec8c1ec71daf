/*
 * Runs a marker-capture sequence and the character interaction that follows it. Initialize must
 * run once, after copiView is set, to find, hide and prepare the prefab's child objects. Update
 * then moves through them each frame as a chain: the capture-point checker, a countdown that calls
 * Controller.Instance.Capture, a marker-wait animation, and then the character with its particles.
 * Once the character shows, taps that miss the UI drive one of three modes chosen in Initialize:
 * the Halloween animation, the animated 3D character with petals, or spawned tap particles.
 * CopiStart begins or resumes the chain, and CopiReset hides it again.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class CopiController : MonoBehaviour
{
    private GameObject charaObj;
    private GameObject coundDownObj;
    private GameObject markerWaitObj;
    private GameObject handPictObj;
    private GameObject bombParticlObj;
    private GameObject exprobeObj;
    private GameObject petalObj;    
    private GameObject markerBorderObj;
    private GameObject checkerObj;
    

    /// <summary>
    /// Every Animator under the character root, inactive ones included, gathered once in
    /// Initialize; the tap handlers and timed transitions act on all of them.
    /// </summary>
    private Animator[] animList;
    /// <summary>
    /// Animator of the countdown's last digit; Update ends the countdown once this state has played
    /// past one full cycle.
    /// </summary>
    private Animator countDownLast;

    private GameObject fadePanel;

    /// <summary>
    /// Set in Initialize from which particle group the prefab contains; when false and not
    /// Halloween, Update hands the character to MinionsUpdate.
    /// </summary>
    private bool is3DObject;
    /// <summary>
    /// Set on the frame the countdown finishes, so that the next frame, with the countdown hidden,
    /// starts the marker-wait animation.
    /// </summary>
    private bool changeFlag;
    /// <summary>
    /// Set when the user taps while the hand prompt shows; until CopiReset clears it, the prompt is
    /// not shown again and is hidden whenever the view's touch panel is inactive.
    /// </summary>
    private bool isDialogFlag;

    public Vector2 photoDragSpeed = Vector2.zero;
    private List<ParticleSystem> psList = new List<ParticleSystem>();
    private List<ParticleSystem> psRemoveList = new List<ParticleSystem>();

    private Camera _particleCamera;
    private Camera _monoCamera;
    private GameObject _copiView;

    private bool _isPose;
    public bool _isTakeScreenShot;

    /// <summary>
    /// Seconds within which CopiStart skips marker detection and shows the character directly.
    /// </summary>
    static float RESUME_TIME = 5;
    /// <summary>
    /// Time.time of the last frame the character was active; it is 0 until then, which CopiStart
    /// treats as no earlier session.
    /// </summary>
    private float resumeTime;

    private GameObject petaiInObj;
    private GameObject petaiTapObj;
    /// <summary>
    /// Height added to the tap template's y when placing a spawned tap particle; CopiStart lowers
    /// it to 0.01.
    /// </summary>
    private float particleZ = 0.05f;
    /// <summary>
    /// Sorting order for the next spawned tap particle, raised after each spawn so newer bursts
    /// draw over older ones; CopiStart restarts it at 5.
    /// </summary>
    private int so = 1;

    public Camera particleCamera
    {
        set { _particleCamera = value; }
        get { return _particleCamera; }
    }

    public Camera monoCamera
    {
        set { _monoCamera = value; }
        get { return _monoCamera; }
    }

    public GameObject copiView
    {
        set { _copiView = value; }
        get { return _copiView; }
    }

    public bool isPose
    {
        set { _isPose = value; }
        get { return _isPose; }
    }

    public bool isTakeScreenShot
    {
        set { _isTakeScreenShot = value; }
        get { return _isTakeScreenShot; }
    }


    private AudioSource source;


    void Awake()
    {
    }

    // Use this for initialization
    public void Initialize()
    {
        // Seeds from whole seconds since startup, e.g. a call at 2.7 s gives seed 2.
        Random.seed = (int)Time.time;

        GameObject baseObj = this.gameObject;

        // Each required child below must exist, since .gameObject is read from the FindChild
        // result without a check.
        GameObject child = baseObj.transform.FindChild("COPI_ROOT").gameObject;
        child.SetActive(false);
        charaObj = child;

		// A Halloween prefab is recognised by this path; ex_fade is preferred over fade, and the
		// fade panel is moved under the UICamera, 30 units in front of it, and hidden until the
		// character appears.
		if (charaObj.transform.FindChild ("COPI_offset/COPI_ch_anim/Halloween_COPI") != null) {
			isHalloween = true;
			Transform fadeTrance = charaObj.transform.FindChild ("COPI_offset/COPI_ch_anim/Halloween_COPI/ex_fade");
			if (fadeTrance == null) {
				fadeTrance = charaObj.transform.FindChild ("COPI_offset/COPI_ch_anim/Halloween_COPI/fade");
			}

			if (fadeTrance) {
				fadePanel = fadeTrance.gameObject;

				fadePanel.transform.parent = GameObject.Find("UICamera").transform;
				fadePanel.transform.localPosition = new Vector3(0,2.5f,30);
				fadePanel.SetActive(false);
			}
		}

		animList = charaObj.GetComponentsInChildren<Animator>(true);
		Debug.Log("animList"+animList);

        child = baseObj.transform.FindChild("02_CHCA_countdown").gameObject;
        child.SetActive(false);
        coundDownObj = child;

        child = baseObj.transform.FindChild("02_CHCA_push2_gp").gameObject;
        child.SetActive(false);
        markerWaitObj = child;

        child = baseObj.transform.FindChild("03_CHCA_hand_pict_gp").gameObject;
        // The hand prompt is moved under the UICamera so it is placed relative to that camera
        // rather than the marker.
        child.transform.parent = GameObject.Find("UICamera").transform;
        child.transform.localPosition = new Vector3(0, 5, 30);
        child.SetActive(false);
        handPictObj = child;

        child = baseObj.transform.FindChild("05_COPI_bom_particle_gp").gameObject;
        ParticleSystem[] particleSystems = child.GetComponentsInChildren<ParticleSystem>(true);
        // Every bomb particle system rotates about the z axis and draws at sorting order 10.
        foreach (ParticleSystem ps in particleSystems) {
            ps.gameObject.AddComponent<ParticleExtentionSetting>().axisOfRotation = new Vector3(0, 0, 1);
            ps.GetComponent<Renderer>().sortingOrder = 10;
        }
        child.SetActive(false);
        bombParticlObj = child;

        child = baseObj.transform.FindChild("03_CHCA_explode_mdl_gp").gameObject;
        child.SetActive(false);
        exprobeObj = child;

        // The petal group marks the animated 3D character; the push group marks the tap-particle
        // mode and holds the intro particles and the tap template.
        if (baseObj.transform.FindChild("05_COPI_petal_particle_gp") != null)
        {
            child = baseObj.transform.FindChild("05_COPI_petal_particle_gp").gameObject;
            child.SetActive(false);
            is3DObject = true;
        }
        else if (baseObj.transform.FindChild("05_COPI_Push_particle_gp") != null) {
            child = baseObj.transform.FindChild("05_COPI_Push_particle_gp").gameObject;
            child.SetActive(false);

            petaiInObj = child.transform.FindChild("COPI_petal_particle_in").gameObject;
            petaiInObj.SetActive(false);
            ParticleSystem[] petaiPsList = petaiInObj.GetComponentsInChildren<ParticleSystem>(true);
            // The intro particle systems get rising sorting orders 1, 2, 3 and so on, in hierarchy
            // order.
            int petaiPsSo = 1;
            foreach (ParticleSystem ps in petaiPsList) {
                ps.gameObject.AddComponent<ParticleExtentionSetting>().axisOfRotation = new Vector3(0, 0, 1);
                ps.GetComponent<Renderer>().sortingOrder = petaiPsSo++;
            }

            petaiTapObj = child.transform.FindChild("COPI_petal_particle_tap").gameObject;
            petaiTapObj.SetActive(false);
            // The tap template carries its own ParticleExtentionSetting, so every clone
            // MinionsUpdate makes has one for its fade-out.
            petaiTapObj.AddComponent<ParticleExtentionSetting>().axisOfRotation = new Vector3(0, 0, 1);

            is3DObject = false;
        }
        else {
            child = null;
        }
        // Holds whichever group was found, or null when neither exists.
        petalObj = child;

        if (petalObj != null) {
            petalObj.transform.position = new Vector3(0, 0, 0);
        }

        child = baseObj.transform.FindChild("marker_frame_mdl").gameObject;
        child.SetActive(false);
        markerBorderObj = child;

        countDownLast = coundDownObj.transform.Find("02_camera_countdown_mdl_1").GetComponent<Animator>();

        child = baseObj.transform.FindChild("CapturePoint").gameObject;
        child.SetActive(false);
        checkerObj = child;

		// Every descendant of CapturePoint gets a CheckRender numbered from 0 in hierarchy order;
		// the root itself is skipped by name because GetComponentsInChildren includes it. Update
		// waits until CheckRender.CheckRenderCount reaches 4.
		Transform[] t = checkerObj.GetComponentsInChildren<Transform> (true);
		int cnt = 0;
		foreach (Transform c in t) {
			if (c.name.Equals ("CapturePoint")) {
				continue;
			}

			CheckRender cpr = c.gameObject.AddComponent<CheckRender> ();
			cpr.current = cnt;
			cnt++;
		}

        child = baseObj.transform.FindChild("marker").gameObject;
        child.SetActive(false);

        child = baseObj.transform.FindChild("04_photo_02_copy").gameObject;
        Transform copiImage = child.GetComponent<Transform>();
        if (copiImage)
        {
            SpriteRenderer spriteRender = copiImage.GetComponent<SpriteRenderer>();
            Texture2D copiTexture = spriteRender.sprite.texture;
            copiView.GetComponent<PaintPictViewController>().copyright.GetComponent<UnityEngine.UI.Image>().sprite = Sprite.Create(copiTexture, new Rect( 0, 0, copiTexture.width, copiTexture.height ), Vector2.zero);
            child.SetActive(false);
        }

        // One AudioSource is added per Initialize call, loaded with the se_E clip and left silent
        // until played.
        AudioClip sourceClip = Resources.Load<AudioClip>("sound/se_E");
        source = gameObject.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.clip = sourceClip;
    }

    // Update is called once per frame
    void Update()
    {

        // Stage one: while the checker is shown, the countdown starts and the guide dialog hides
        // as soon as exactly 4 CheckRender objects report.
        if (checkerObj.activeSelf)
        {
            if (CheckRender.CheckRenderCount() == 4)
            {
                coundDownObj.SetActive(true);
                checkerObj.SetActive(false);

                _copiView.GetComponent<PaintPictViewController>().ShowDialog(false);
            }

            Debug.Log("rnd:" + CheckRender.CheckRenderCount());
        }

        // normalizedTime above 1 means the last digit's state has played through once; that frame
        // the countdown hides and the capture is requested.
        if (coundDownObj.activeSelf)
        {
            Animator animator = countDownLast;
            if (animator != null)
            {
                AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
                if (info.normalizedTime > 1f)
                {
                    changeFlag = true;
                    coundDownObj.SetActive(false);
                    Controller.Instance.Capture();
                }
            }
        }
        else if (changeFlag)
        {
            // Reached only on the frame after the countdown hides, because this branch runs only
            // while the countdown is inactive.
            markerWaitObj.SetActive(true);
            changeFlag = false;
        }

        // When the marker-wait animation has played once, the character, bomb particles and
        // explosion model appear and the marker frame hides; the tap-particle mode also starts its
        // intro particles.
        if (markerWaitObj.activeSelf)
        {
            Animator animator = markerWaitObj.GetComponent<Animator>();
            if (animator != null)
            {
                AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
                if (info.normalizedTime > 1)
                {
                    charaObj.SetActive(true);
                    if (!is3DObject)
                    {
                        petaiInObj.SetActive(true);
                    }

                    bombParticlObj.SetActive(true);
                    exprobeObj.SetActive(true);
                    markerWaitObj.SetActive(false);
                    markerBorderObj.SetActive(false);
					if (fadePanel) {
						fadePanel.SetActive (true);
					}
                }
            }
        }





        // On every frame the character is visible, the handler for its mode runs and resumeTime is
        // refreshed for CopiStart's resume check.
        if (charaObj.activeSelf)
        {
			if (isHalloween) {
				HalloweenUpdate ();
            }
            else if (is3DObject)
            {//    --------------------ここからアニメ
				// Raycasting the EventSystem at the pointer lets taps that land on any UI element
				// be ignored.
				PointerEventData pointer = new PointerEventData(EventSystem.current);
                pointer.position = Input.mousePosition;

                List<RaycastResult> results = new List<RaycastResult>();
                EventSystem.current.RaycastAll(pointer, results);
                if (results.Count == 0) {
                    // Only the frame a touch or the mouse button goes down counts, so a held
                    // touch fires the trigger and the analytics event once.
                    if (Input.touchCount == 1 ? Input.touches[0].phase == TouchPhase.Began : Input.GetMouseButtonDown(0)) {
						GoogleAnalyticsV3.getInstance ().LogEvent (new EventHitBuilder ().SetEventCategory ("Tap").SetEventAction ("/draw/marker/tap"));
                        if (handPictObj.activeSelf) {
                            isDialogFlag = true;
                            handPictObj.SetActive(false);
                            copiView.GetComponent<PaintPictViewController>().ShowTouchDialog(false);
                        }

                        // Only animators in idle or leave get a touch trigger; those in any other
                        // state are skipped. The petal group is then hidden so the transition into
                        // touch can show it again.
                        foreach (Animator animator in animList)
                        {
                            if (animator != null)
                            {
                                Debug.Log("BANZAi");
                                AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
                                if (info.IsName("05_COPI_ch_idle"))
                                {
                                    animator.SetTrigger("idle_to_touch");
                                }
                                else if (info.IsName("05_COPI_ch_leave"))
                                {
                                    animator.SetTrigger("leave_to_touch");
                                }
                                else
                                {
                                    continue;
                                }

                                Debug.Log("Petal On");
                            }
                        }

                        if (petalObj != null)
                        {
                            petalObj.SetActive(false);
                        }
                    }
                }

                // The hand prompt appears when an animator is idle, no shot is in progress and the
                // user has not tapped it away; after that tap it is kept hidden while the view's
                // touch panel is inactive.
                foreach (Animator animator in animList)
                {
                    AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
                    if (!isDialogFlag && !handPictObj.activeSelf)
                    {
                        if (info.IsName("05_COPI_ch_idle"))
                        {
                            if (!copiView.GetComponent<PaintPictViewController>().isShooting)
                            {
                                handPictObj.SetActive(true);
                                copiView.GetComponent<PaintPictViewController>().ShowTouchDialog(true);
                            }
                        }
                    }
                    else if (!copiView.GetComponent<PaintPictViewController>().dialogTouchPanel.activeSelf)
                    {
                        handPictObj.SetActive(false);
                        copiView.GetComponent<PaintPictViewController>().ShowTouchDialog(false);
                    }

                    // normalizedTime counts loops of the state: idle and leave switch after 6.5
                    // plays, touch returns to idle after 2.7. Each trigger string, including
                    // leave_to_idel, must match the Animator controller's parameter name exactly.
                    if (info.IsName("05_COPI_ch_idle") && info.normalizedTime > 6.5f)
                    {
                        animator.SetTrigger("idle_to_leave");
                    }
                    else if (info.IsName("05_COPI_ch_leave") && info.normalizedTime > 6.5f)
                    {
                        animator.SetTrigger("leave_to_idel");
                    }
                    else if (info.IsName("05_COPI_ch_touch") && info.normalizedTime > 2.7f)
                    {
                        animator.SetTrigger("touch_to_idle");
                    }
                    else if (petalObj != null)
                    {
                        // The petal group appears once a transition into touch is 70% through, so
                        // it bursts as the touch begins.
                        if (info.IsName("05_COPI_ch_idle_to_touch") || info.IsName("05_COPI_ch_leave_to_touch"))
                        {
                            if (!petalObj.activeSelf && info.normalizedTime > 0.7f)
                            {
                                petalObj.SetActive(true);
                            }
                        }
                    }
                }
            }
            else
            {

                MinionsUpdate();
            }

            resumeTime = Time.time;
        }
    }

    public void TakeShotPose() {
        isTakeScreenShot = true;
    }

    /// <summary>
    /// Example: if the character was last active at 100 s and this runs at 103 s, 3 &lt; 5 so the
    /// character and its particles reappear at once; at 106 s the marker frame, checker and dialog
    /// show and the full chain restarts.
    /// </summary>
    public void CopiStart() {

        // The 3D petal group stays hidden until a touch transition shows it; the push group is
        // shown so its intro and tap children can play.
        if (is3DObject)
        {
            petalObj.SetActive(false);
        }
        else {
            petalObj.SetActive(true);
        }

        if (resumeTime > 0 && Time.time - resumeTime < RESUME_TIME)
        {
            charaObj.SetActive(true);
            bombParticlObj.SetActive(true);
            exprobeObj.SetActive(true);
        }
        else {
            markerBorderObj.SetActive(true);
            checkerObj.SetActive(true);
            _copiView.GetComponent<PaintPictViewController>().ShowDialog(true);
        }

        // Resets tap-particle placement and sorting for the new session.
        particleZ = 0.01f;
        so = 5;
    }

    void CopiResume() {

    }

    /// <summary>
    /// Destroys each tap burst still in psList and hides the character, particles, prompts and
    /// countdown; the marker frame and checker are left as they are. isDialogFlag is cleared so the
    /// hand prompt can show again.
    /// </summary>
    public void CopiReset() {
        foreach (ParticleSystem ps in psList)
        {
            Destroy(ps.gameObject);
        }
        psList.Clear();
        if (petaiInObj != null) {
            petaiInObj.SetActive(false);
        }
        charaObj.SetActive(false);
        markerWaitObj.SetActive(false);
        handPictObj.SetActive(false);
        bombParticlObj.SetActive(false);
        exprobeObj.SetActive(false);
        coundDownObj.SetActive(false);
		if (fadePanel) {
			fadePanel.SetActive (false);
		}

        isDialogFlag = false;

        _copiView.GetComponent<PaintPictViewController>().ShowDialog(false);
    }

    void MinionsUpdate()
    {
        // The intro particles are switched on here too, which covers the resume path in CopiStart
        // that skips the marker-wait stage.
        if (!petaiInObj.activeSelf)
        {
            petaiInObj.SetActive(true);
        }

        PointerEventData pointer = new PointerEventData(EventSystem.current);
        pointer.position = Input.mousePosition;

        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointer, results);
        if (results.Count == 0)
        {
            // A single touch, or a mouse press this frame, gets past this test.
            if (Input.touchCount == 1 || Input.GetMouseButtonDown(0) )
            {
                // With no touch present (a mouse click) the button went down this frame.
                if (Input.touchCount == 0 || Input.touches[0].phase == TouchPhase.Began)
                {
                    // The physics ray from monoCamera must hit a collider; the hit distance turns
                    // the pointer into a world point, of which only x and z are used.
                    Ray ray = monoCamera.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit))
                    {
                        Vector3 point = monoCamera.ScreenToWorldPoint(new Vector3(
                                                                          Input.mousePosition.x,
                                                                          Input.mousePosition.y,
                                                                          hit.distance));

                        int psSo = 0;

                        ParticleSystem ps = petaiTapObj.GetComponent<ParticleSystem>();
                        // The clone keeps the template's parent, so it moves with the push group,
                        // and takes its height from the template plus particleZ.
                        ParticleSystem psTmp = Instantiate(ps) as ParticleSystem;
                        psTmp.gameObject.SetActive(true);
                        psTmp.transform.parent = ps.transform.parent;
						psTmp.transform.position = new Vector3(point.x, ps.transform.position.y + particleZ, point.z);
                        psTmp.Play();
                        // With so at 5, the first burst draws at 5 and its nested bomb particle at
                        // 6; so then becomes 6 for the next tap.
                        psTmp.GetComponent<Renderer>().sortingOrder = so;

						GameObject miniimeParticle = psTmp.transform.FindChild("05_COPI_bom_particle_gp/ParticleSystem").gameObject;
						miniimeParticle.GetComponent<ParticleSystem> ().GetComponent<Renderer> ().sortingOrder = so + 1;

                        psList.Add(psTmp);
                        so++;
                    }
                }
            }
        }

        // When more than maxOfParticles bursts are live, the oldest is marked to die and moved to
        // the fade list; at most one per frame, so 41 live bursts drop back to 40.
        if (maxOfParticles < psList.Count)
        {
            psList[0].GetComponent<ParticleExtentionSetting>().isDeath = true;
            psRemoveList.Add(psList[0]);
            psList.RemoveAt(0);
        }

        // Each fading burst gains 20 deathCount per frame and is destroyed once past 255, e.g. the
        // 13th frame (260) when it starts at 0. The loop breaks after one removal because changing
        // a List inside its foreach would throw on the next step.
        foreach (ParticleSystem ps in psRemoveList)
        {
            if (ps != null)
            {
                ParticleExtentionSetting pes = ps.gameObject.GetComponent<ParticleExtentionSetting>();
                if (255 < (pes.deathCount += 20))
                {
                    Destroy(ps.gameObject);
                    psRemoveList.Remove(ps);
                    break;
                }
            }
        }
    }

	/// <summary>
	/// Live tap bursts allowed before the oldest starts fading; editable in the Inspector.
	/// </summary>
	[SerializeField]
	private int maxOfParticles = 40;



    /// <summary>
    /// Same tap and hand-prompt handling as the 3D branch, except that animators in any other state
    /// get a plain touch trigger, and there are no timed idle or leave switches and no petal group.
    /// </summary>
    void HalloweenUpdate() {
        //--------------------ここからアニメ
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        pointer.position = Input.mousePosition;

        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointer, results);
        if (results.Count == 0) {
            // A single touch or a held mouse button passes; the inner test narrows this to the
            // frame the touch began or the button went down.
            if (Input.touchCount == 1 || Input.GetMouseButton(0)) {
                if (Input.touchCount == 0 ? Input.GetMouseButtonDown(0) : Input.touches[0].phase == TouchPhase.Began) {
					GoogleAnalyticsV3.getInstance ().LogEvent (new EventHitBuilder ().SetEventCategory ("Tap").SetEventAction ("/draw/marker/tap"));
                    if (handPictObj.activeSelf) {
                        isDialogFlag = true;
                        handPictObj.SetActive(false);
                        copiView.GetComponent<PaintPictViewController>().ShowTouchDialog(false);
                    }

                    foreach (Animator animator in animList) {
                        if (animator != null) {
                            Debug.Log("BANZAi");
                            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
                            if (info.IsName("05_COPI_ch_idle")) {
                                animator.SetTrigger("idle_to_touch");
                            }
                            else if (info.IsName("05_COPI_ch_leave")) {
                                animator.SetTrigger("leave_to_touch");
                            }
                            else {
                                animator.SetTrigger("touch");
                            }

                            Debug.Log("Petal On");
                        }
                    }
                }
            }
        }

        foreach (Animator animator in animList) {
            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
            if (!isDialogFlag && !handPictObj.activeSelf) {
                if (info.IsName("05_COPI_ch_idle")) {
                    if (!copiView.GetComponent<PaintPictViewController>().isShooting) {
                        handPictObj.SetActive(true);
                        copiView.GetComponent<PaintPictViewController>().ShowTouchDialog(true);
                    }
                }
            }
            else if (!copiView.GetComponent<PaintPictViewController>().dialogTouchPanel.activeSelf) {
                handPictObj.SetActive(false);
                copiView.GetComponent<PaintPictViewController>().ShowTouchDialog(false);
            }
        }
    }


    /// <summary>
    /// Set by Initialize when the Halloween path exists; Update checks it before is3DObject, so it
    /// takes priority.
    /// </summary>
    public bool isHalloween;
    private int type;
}
