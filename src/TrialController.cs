/*
 * Runs a touch-driven character demo shown on a tracked marker. Initialize must run first, because
 * it locates and hides the character, its main and expansion meshes, and the burst particle group
 * that Update, TrialStart and TrialReset all use. TrialStart shows the character with a random
 * material, and TrialReset hides everything again. In Update, a touch during the idle or rotate
 * state swaps the material, fires the touch animation and plays the particle burst, and no further
 * touch is read until that burst's animation has finished.
 */
using System;
using UnityEngine;

public class TrialController : MonoBehaviour 
{
    #region PRIVATE_MEMBER_VARIABLES
    private GameObject charaObj = null;
    private GameObject markerWaitObj = null;
    private GameObject handPictObj = null;
    private GameObject bombParticlObj = null;
    private GameObject exprobeObj = null;
    private GameObject markerBorderObj = null;
    private GameObject charaMainObj = null;
    private GameObject charaExpObj = null;
    private AudioClip clip;
    private AudioSource source;
    private bool isEnglish;
    /// <summary>
    /// Index into the character renderer's materials, laid out as two rows of three: 0 to 2 when
    /// isEnglish is set, 3 to 5 otherwise.
    /// </summary>
    private int currentMaterialIndex;
    private bool changeFlag;
    private bool isFirstDrug;
    private bool isDialogFlag;
    private float f;

    Camera _particleCamera = null;
    Camera _monoCamera = null;
    GameObject _photoView = null;
    bool _isPose = false;
    #endregion

    #region PRIVATE_MEMBER_FIELDS
    public bool _isTakeScreenShot = false;

    public Vector2 photoDragSpeed = Vector2.zero;
    #endregion

    #region PROPERTIES
    public Camera particleCamera {
        get {
            return _particleCamera;
        }
        set {
            _particleCamera = value;
        }
    }

    public Camera monoCamera {
        get {
            return _monoCamera;
        }
        set {
            _monoCamera = value;
        }
    }

    public GameObject photoView {
        get {
            return _photoView;
        }
        set {
            _photoView = value;
        }
    }

    public bool isPose
    {
        get{
            return _isPose;
        }
        set{
            _isPose = value;
        }
    }

	public bool isTakeScreenShot {
		get {
			return _isTakeScreenShot;
		}
		set {
			_isTakeScreenShot = value;
		}
	}
    #endregion


    #region MONOBEHAVIOUR_METHODS

    private void Awake()
    {
    }

    public void Initialize() 
	{
        GameObject rootObj = gameObject;

        
        GameObject target;

        // キャラクター初期化
        target = rootObj.transform.FindChild("00_TRCM@idle").gameObject;
        target.SetActive(false);
        charaObj = target;     

        // エフェクトオブジェクト初期化
        foreach (Transform c in charaObj.GetComponentsInChildren<Transform>(true))
        {
            if (c.name.Equals("TRCM_mdl"))
            {
                charaMainObj = c.gameObject;
            }
            if (c.name.Equals("TRCM_expancioin_gp"))
            {
                charaExpObj = c.gameObject;
            }
        }
        
        // パーティクル初期化
        target = rootObj.transform.FindChild("00_TRCM_bom_particle_gp").gameObject;
        target.SetActive(false);
        bombParticlObj = target;
    }
    

    // Update is called once per frame
    void Update() 
	{
        // The particle branch comes first, so while the burst is active the character branch, and
        // with it touch handling, is skipped.
        if (bombParticlObj.activeSelf)
        {
            // bompParticlアニメーション制御
            Animator animator = bombParticlObj.GetComponent<Animator>();
            if (animator != null)
            {
                // A normalizedTime above 1 means the state has played past its first full length,
                // so the burst is stopped and hidden.
                if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1f)
                {
                    bombParticlObj.GetComponent<Animator>().enabled = false;
                    bombParticlObj.SetActive(false);
                }
            }
        }
        else if (charaObj.activeSelf) 
        {
            // キャラクターアニメーション制御
            Animator animator = charaObj.GetComponent<Animator>();
            if (animator != null)
            {
                AnimatorStateInfo currentState = animator.GetCurrentAnimatorStateInfo(0);
                if (currentState.IsName("idle") || currentState.IsName("rotate"))
                {
                    // タッチしたら
                    if (Input.touchCount == 1 || Input.GetMouseButton(0))
                    {
                        isEnglish = !isEnglish;
                        int m = 0;
                        m = UnityEngine.Random.Range(0, 2);
                        // Picks a column different from the current one: m is 0 or 1, and a clash
                        // with the current column becomes 2. E.g. index 4 is column 1; drawing 1
                        // yields 2, and with isEnglish now set the new index is 2.
                        if (m == currentMaterialIndex % 3)
                        {
                                m = 2;
                        }
						// The expansion meshes take the material at the old index before it
						// changes, so they show the previous look while the main mesh shows the
						// new one.
						foreach (Renderer renderer in charaExpObj.GetComponentsInChildren<MeshRenderer>(true))
                        {
                            renderer.material =  charaObj.GetComponent<Renderer>().materials[currentMaterialIndex];
                        }                                           
                        currentMaterialIndex = isEnglish ? 0 * 3 + m : 1 * 3 + m;
                        Debug.Log ("currentMaterialIndex" + currentMaterialIndex);
                        charaMainObj.GetComponent<Renderer>().material = charaObj.GetComponent<Renderer>().materials[currentMaterialIndex];
                        animator.SetTrigger ("touch");
                        
                        // Home::エフェクトアニメ
                        bombParticlObj.SetActive(true);
                        bombParticlObj.GetComponent<Animator>().enabled = true;
                    }

                }
            }
        }
    }       
    #endregion

    public void TrialStart()
    {
        charaObj.SetActive(true);
        charaObj.GetComponent<Animator>().enabled = true;
		// Range with integer bounds excludes 3, so the column is 0 to 2; with isEnglish at its
		// default of false this picks index 3, 4 or 5.
		currentMaterialIndex = (isEnglish ? 0 * 3 : 1 * 3) + UnityEngine.Random.Range(0, 3);
		charaMainObj.GetComponent<Renderer>().material = charaObj.GetComponent<Renderer>().materials[currentMaterialIndex];  
    }

    public void TrialReset()
    {
        charaObj.GetComponent<Animator>().enabled = false;
        charaObj.SetActive(false);
        bombParticlObj.SetActive(false);
    }
}
