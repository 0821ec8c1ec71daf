/*
 * Swaps the text images of the menu UI under UICamera/ViewList for language-specific PNG textures
 * held in one static asset bundle. A caller first stores the bundle with SetAssetBundle; every
 * other public method except RelpaseButtonImage returns early when no bundle is set. Each
 * replacement loads a texture by name, wraps the whole texture in a Sprite pivoted at its
 * bottom-left, puts it on the Image of a child found by path, and usually sets the RectTransform
 * to the texture's pixel size, often scaled by 0.89 or 0.88. Some methods pick one image from an
 * enum value or a flag, so they can be run again whenever that state changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class LangPatch {

  /// <summary>
  /// Shared scale for resized images: a 200×60 pixel texture becomes a 178×53.4 RectTransform.
  /// </summary>
  private const float reductionUnit = 0.89f;//専用画像の縮小サイズ

  /// <summary>
  /// Shared by all methods below; the null checks use Unity's object truth test, so an unloaded or
  /// destroyed bundle also counts as absent.
  /// </summary>
  private static UnityEngine.AssetBundle langAssetBundle;

  /// <summary>
  /// Must run before the other methods do anything, since they skip their work while this field is
  /// unset.
  /// </summary>
  public static void SetAssetBundle(UnityEngine.AssetBundle assetBundle) {
    langAssetBundle = assetBundle;
  }

  public static bool HasAssetBundle() {
    return (null != langAssetBundle);
  }

  /// <summary>
  /// Its values 0 to 9 are used directly as indices into the ten-entry image list in
  /// ReplaceAlertStrings, so the order here must match that list.
  /// </summary>
  public enum eAlertMsg {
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
  }

  //多言語準拠用テキスト配置情報
  private class LangData {
    /// <summary>
    /// Asset name passed to the bundle's Load.
    /// </summary>
    public string replacePNGName;//差し替え対象png
    /// <summary>
    /// Path below UICamera/ViewList ending in a slash; targetObj is appended to it to make the full
    /// child path.
    /// </summary>
    public string targetFolder;//検索対象のオブジェクトのパス（オブジェクト名含む）
    public string targetObj;//補助として検索ワードを追加する

    public LangData(string replacePNGName, string targetFolder, string targetObj){
      this.replacePNGName = replacePNGName;//差し替え対象png
      this.targetFolder = targetFolder;//検索対象のオブジェクトのパス（オブジェクト名含む）
      this.targetObj = targetObj;//補助として検索ワードを追加する
    }
  }

  //メニュー表示画面のつながり/bg/シェイプ/2回り程小さい
  public static void ReplaceMenuButton()
  {
    // Unlike the later resizes, no 0.89 factor is applied here, so the button ends up at the
    // texture's own pixel size.
    if(!langAssetBundle)return;

    //テキストを差し替えて表示
    GameObject viewlistGO = GameObject.Find("UICamera/ViewList/");

    //脱着ボタン
    Texture2D buttonSprite = (Texture2D) langAssetBundle.Load("02_menu_menu");
    // bounds.size times pixelsPerUnit gives back the texture's width and height in pixels, so the
    // sizeDelta below matches the image exactly.
    Sprite sprite = Sprite.Create(buttonSprite, new Rect(0, 0, buttonSprite.width, buttonSprite.height), new Vector2(0, 0));
    GameObject obj = viewlistGO.transform.FindChild("TopMenuListView/MenuNavBar/MenuOpenButton").gameObject;
    Image image = obj.GetComponent<Image>();
    image.sprite = sprite;
    float pixelscale = sprite.pixelsPerUnit;
    Vector2 newsize = new Vector2(sprite.bounds.size.x * pixelscale, sprite.bounds.size.y * pixelscale);
    obj.GetComponent<RectTransform>().sizeDelta = newsize;
  }

  /// <summary>
  /// Shows the ON text child and hides the OFF one; both children get their images from entries 3
  /// and 4 in ReplaceViewlistStrings.
  /// </summary>
  public static void CharaListEnable()
  {
    if(!langAssetBundle)return;
    GameObject viewlistGO = GameObject.Find("UICamera/ViewList/");
    GameObject onObj = viewlistGO.transform.FindChild("TopMenuListView/MenuList/Content/GetCharaListButton/LangStrON").gameObject;
    GameObject offeObj = viewlistGO.transform.FindChild("TopMenuListView/MenuList/Content/GetCharaListButton/LangStrOFF").gameObject;
    onObj.SetActive(true);
    offeObj.SetActive(false);
  }

  public static void CharaListDisable()
  {
    if(!langAssetBundle)return;
    GameObject viewlistGO = GameObject.Find("UICamera/ViewList/");
    GameObject onObj = viewlistGO.transform.FindChild("TopMenuListView/MenuList/Content/GetCharaListButton/LangStrON").gameObject;
    GameObject offeObj = viewlistGO.transform.FindChild("TopMenuListView/MenuList/Content/GetCharaListButton/LangStrOFF").gameObject;
    onObj.SetActive(false);
    offeObj.SetActive(true);
  }

  //SoundSwitch
  public static void SoundSW(bool isFlag)
  {
    // isFlag true gives the ON child its over image and the OFF child its out image; false gives
    // the reverse, so only one side looks highlighted at a time.
    if(!langAssetBundle)return;

    GameObject viewlistGO = GameObject.Find("UICamera/ViewList/");
    GameObject onObj = viewlistGO.transform.FindChild("TopMenuListView/MenuList/Content/SoundButton/LangStrON").gameObject;
    GameObject offeObj = viewlistGO.transform.FindChild("TopMenuListView/MenuList/Content/SoundButton/LangStrOFF").gameObject;

    Texture2D _buttonSprite01 = (Texture2D) langAssetBundle.Load(isFlag ? "02_menu_on_over" : "02_menu_on_out");
    Sprite _sprite01 = Sprite.Create(_buttonSprite01, new Rect(0, 0, _buttonSprite01.width, _buttonSprite01.height), new Vector2(0, 0));
    Texture2D _buttonSprite02 = (Texture2D) langAssetBundle.Load(isFlag ? "02_menu_off_out" : "02_menu_off_over");
    Sprite _sprite02 = Sprite.Create(_buttonSprite02, new Rect(0, 0, _buttonSprite02.width, _buttonSprite02.height), new Vector2(0, 0));

    onObj.GetComponent<Image>().sprite = _sprite01;
    offeObj.GetComponent<Image>().sprite = _sprite02;

    //スプライトの差し替え
    float pixelscale01 = _sprite01.pixelsPerUnit * reductionUnit;
    // Example: a 120 pixel wide texture gives a width of 120 × 0.89 = 106.8.
    Vector2 newsize01 = new Vector2(_sprite01.bounds.size.x * pixelscale01, _sprite01.bounds.size.y * pixelscale01);
    onObj.GetComponent<RectTransform>().sizeDelta = newsize01;

    float pixelscale02 = _sprite02.pixelsPerUnit * reductionUnit;
    Vector2 newsize02 = new Vector2(_sprite02.bounds.size.x * pixelscale02, _sprite02.bounds.size.y * pixelscale02);
    offeObj.GetComponent<RectTransform>().sizeDelta = newsize02;
  }

  //メニューの文字列を置き換える
  public static void ReplaceViewlistStrings()
  {
    // Entries 0 to 9 are the top menu buttons; the later loops refer to entries by position, so
    // reordering this list changes which objects they resize and move.
    if(!langAssetBundle)return;

    //差し替え対象のリスト　サイズ変更も同時に
    LangData[] replaceLangData = new LangData[] {
    new LangData("02_menu_sound", "TopMenuListView/MenuList/Content/SoundButton/", "LangStr"),
    new LangData("02_menu_howtoplay", "TopMenuListView/MenuList/Content/HowToPlayButton/", "LangStr"),
    new LangData("02_menu_digitalparticipationbadges", "TopMenuListView/MenuList/Content/JoinBadgeButton/", "LangStr"),
    new LangData("02_menu_collectedcharacters_on", "TopMenuListView/MenuList/Content/GetCharaListButton/", "LangStrON"),
    new LangData("02_menu_collectedcharacters_off", "TopMenuListView/MenuList/Content/GetCharaListButton/", "LangStrOFF"),
    new LangData("02_menu_exportingdata", "TopMenuListView/MenuList/Content/DataTransButton/", "LangStr"),
    new LangData("02_menu_frequentlyaskedquestions", "TopMenuListView/MenuList/Content/FaqButton/", "LangStr"),
    new LangData("02_menu_termsofusage", "TopMenuListView/MenuList/Content/PlayingInfoButton/", "LangStr"),
    new LangData("02_menu_licenseinformation", "TopMenuListView/MenuList/Content/LisenceButton/", "LangStr"),
    new LangData("02_menu_Nordedexonlinestore", "TopMenuListView/MenuList/Content/NordedexWebAccessButton/", "LangStr"),
    new LangData("04_setting_digitalparticipationbadges-", "BadgeView/ReturnNavBar/", "LangStrTitle"),
    new LangData("04_setting_02_youwillreceiveone", "BadgeView/ReturnNavBar/", "LangStrDescription"),
    new LangData("05_catch_04_02_character", "GetCharaListView/ReturnNavBar/", "LangStrTitle"),
    new LangData("05_catch_04_02_pleasenotethat-", "GetCharaListView/CharListGrid/Scroll/", "LangStr"),
    new LangData("04_setting_03_exportingdata", "DataTransView/ReturnNavBar/", "LangStrTitle"),
    new LangData("04_setting_03_menu_requestcode", "DataTransView/", "DaTaTransCodeLssueButton"),
    new LangData("04_setting_03_menu_enterdata", "DataTransView/", "DaTaTransCodeInputButton"),
    new LangData("04_setting_04_01_datatransfercode", "DataTransView/TransCodeLssuePopup/TransCodePopupBase/", "PopupTitle"),
    new LangData("04_setting_04_01_menu_copy", "DataTransView/TransCodeLssuePopup/TransCodePopupBase/", "CopyButton"),
    new LangData("04_setting_04_01_menu_sendcode", "DataTransView/TransCodeLssuePopup/TransCodePopupBase/", "MailButton"),
    new LangData("04_setting_04_02_enterdatatransfercode", "DataTransView/TransCodeInputPopup/TransCodePopupBase/", "PopupTitle"),
    new LangData("04_setting_04_02_menu", "DataTransView/TransCodeInputPopup/TransCodePopupBase/", "DoneButton"),
    new LangData("04_setting_04_02_ex", "DataTransView/TransCodeInputPopup/TransCodePopupBase/", "LangStrCaution"),
    new LangData("04_photo_popup_frame", "CameraView/", "FramePopup"),
    new LangData("04_photo_popup_album", "CameraView/", "AlbumPopup"),
    new LangData("04_photo_attention", "CameraView/", "DialogPopup"),
    new LangData("05_coloring_02_08_popup_album", "PaintPictView/", "FramePopup"),
    new LangData("05_coloring_02_02_besurethatthegreenline-", "PaintPictView/", "DialogPopup"),
    new LangData("05_coloring_02_08_trytouching-", "PaintPictView/", "DialogPopupTouch"),
    new LangData("04_setting_02_2_youjustgot-", "BadgeAlertView/BG/", "LangStr"),
    new LangData("04_setting_02_2_ok", "BadgeAlertView/BG/", "OKButton"),
    new LangData("00_language_choice_03_CNmoji_01", "CountryConfView/", "ConfTitle"),
    new LangData("00_language_choice_03_CNmoji_02", "CountryConfView/", "Discription"),
    new LangData("00_language_choice_03_cancel", "CountryConfView/", "Cancel"),
    new LangData("04_setting_05_youcanalso", "ContentWebView/ReturnNavBar/", "LangStrInfo"),
    new LangData("05_catch_05_01_popup", "SearchModeView/", "CharaListPopup"),
    new LangData("05_catch_05_02_attention", "SearchModeView/", "DialogPopup")
    };

    //オブジェクトサイズ変更をしないID
    int[] nonReductionlist = {11, 15, 16, 25, 27, 28, 34, 36};
    // Pointer into nonReductionlist, which must stay in ascending order because only its current
    // element is compared with i.
    int reductionlistIndex = 0;

    //テキストを差し替えて表示
    GameObject viewlistGO = GameObject.Find("UICamera/ViewList/");

    // Each entry gets its new sprite; the size change is skipped for listed indices, so those
    // objects keep their scene-defined size.
    for(int i=0; i < replaceLangData.Length; i++){

      LangData replacedata = replaceLangData[i];
      Debug.Log("@" + i + "@"+ replacedata.replacePNGName);
      Debug.Log(replacedata.replacePNGName + "  :: UICamera/ViewList/" + replacedata.targetFolder + replacedata.targetObj);

      Texture2D buttonSprite = (Texture2D) langAssetBundle.Load(replacedata.replacePNGName);
      // A missing texture leaves sprite null, which the online-store entry checks below to hide
      // its button.
      Sprite sprite = (null == buttonSprite) ? null : Sprite.Create(buttonSprite, new Rect(0, 0, buttonSprite.width, buttonSprite.height), new Vector2(0, 0));

      GameObject obj = viewlistGO.transform.FindChild(replacedata.targetFolder + replacedata.targetObj).gameObject;

      //pngが存在しない場合はテキストを非表示にする
      if(replacedata.replacePNGName.Equals("02_menu_Nordedexonlinestore" )){
        if(null == sprite){
          obj.SetActive(false);//不要なテキスト用gameobjを
          // Hides the whole button as well as its text child, and the continue leaves its Image
          // unchanged.
          viewlistGO.transform.FindChild(replacedata.targetFolder).gameObject.SetActive(false);
          continue;
        }else{
          obj.SetActive(true);
          viewlistGO.transform.FindChild(replacedata.targetFolder).gameObject.SetActive(true);
        }
      }
      obj.GetComponent<Image>().sprite = sprite;

      //縮小サイズ変更しないオブジェクトの場合はサイズ上出し変更しない
      if(nonReductionlist.Length > reductionlistIndex && nonReductionlist[reductionlistIndex] == i){
        Debug.Log("nonReductionObj:" + nonReductionlist[reductionlistIndex]);
        reductionlistIndex++;
        continue;
      }

      //スプライトの差し替え
      float fObjScale = (i==5)? sprite.pixelsPerUnit * 0.88f : sprite.pixelsPerUnit * reductionUnit;//pngの縮小率
      Vector2 newsize = new Vector2(sprite.bounds.size.x * fObjScale, sprite.bounds.size.y * fObjScale);
      obj.GetComponent<RectTransform>().sizeDelta = newsize;
    }

    //テキスト画像のpng挿げ替えで、テキストが長くなった場合の縮小用
    int[] replaceTextlist = {18, 19, 21, 22};
    // Reloads entries 18, 19, 21 and 22 and sets their sizes again at 0.88, overriding the 0.89
    // size from the first loop; a 200 pixel texture becomes 176 instead of 178.
    for(int i=0; i < replaceTextlist.Length; i++){
      Debug.Log(replaceTextlist.Length + "objID["+ i +"]=" + replaceTextlist[i]);
      LangData replacedata = replaceLangData[replaceTextlist[i]];//置換リストに属して要る配列を取得する
      Texture2D buttonSprite = (Texture2D) langAssetBundle.Load(replacedata.replacePNGName);
      Sprite sprite = Sprite.Create(buttonSprite, new Rect(0, 0, buttonSprite.width, buttonSprite.height), new Vector2(0, 0));
      GameObject obj = viewlistGO.transform.FindChild(replacedata.targetFolder + replacedata.targetObj).gameObject;
      //スプライトの差し替え
      float fObjScale = sprite.pixelsPerUnit * 0.88f;//pngの縮小率
      Vector2 newsize = new Vector2(sprite.bounds.size.x * fObjScale, sprite.bounds.size.y * fObjScale);
      obj.GetComponent<RectTransform>().sizeDelta = newsize;
    }

    //テキスト画像のサイズを変更したので、画像の中央とテキストオブジェを解除する
    GameObject topMenuList = GameObject.Find("UICamera/ViewList");//アニメーション非表示がかかってるので使用できない
    // Repositions only the ten top menu buttons, using the same scale each got in the first loop;
    // the online-store button is skipped when it has no sprite.
    for(int i=0; i < 10; i++){
        GameObject obj = viewlistGO.transform.FindChild(replaceLangData[i].targetFolder + replaceLangData[i].targetObj).gameObject;
        Sprite sprite = obj.GetComponent<Image>().sprite;
        if(null == sprite){
          continue ;
        }
        float fObjScale = (i==5)?0.88f:reductionUnit;//新LangIcon縮小率 
        // Half of the displayed width: a 300 pixel texture at 0.89 gives x = 133.5, so the object
        // is placed at ViewList's x − 326.5.
        float x = sprite.bounds.size.x * (sprite.pixelsPerUnit * 0.5f) * fObjScale;
        // The y value is read from the current position, so each call moves these objects down by
        // another 4 units.
        obj.transform.localPosition = new Vector3(topMenuList.transform.localPosition.x + x + (-460.0f), obj.transform.localPosition.y - 4, obj.transform.localPosition.z);
    }
  }
  
  //ダイアログボタンを置き換える
  public static void ReplaceButtons()
  {
    // Only the retryText image is resized; the other buttons keep their scene-defined sizes.
    if(!langAssetBundle)return;

    //差し替え対象のリスト
    LangData[] replaceButtons = new LangData[] {
    new LangData("06_alert_ok", "ErrorAlertView/BG/", "OKButton"),
    new LangData("06_alert_02_ok", "SuccessAlertView/BG/", "OKButton"),
    new LangData("06_alert_04_ok", "SuccessAlertView/BG/OK_CAMCEL/", "OKButton"),
    new LangData("06_alert_05_cancel", "SuccessAlertView/BG/OK_CAMCEL/", "CancelButton"),
    new LangData("06_alert_05_theanswer", "ParentAlertView/BG/", "retryText"),
    new LangData("06_alert_04_ok", "ParentAlertView/BG/OK_CAMCEL/", "OKButton"),
    new LangData("06_alert_05_cancel", "ParentAlertView/BG/OK_CAMCEL/", "CancelButton"),
    new LangData("06_alert_05_tryagain", "ParentAlertView/BG/OK_CAMCEL/", "RetryButton")
    };
    GameObject viewlistGO = GameObject.Find("UICamera/ViewList/");

    // The same texture name can appear twice, as with 06_alert_04_ok, and is then loaded once for
    // each target.
    foreach (LangData replaceImage in replaceButtons)
    {
      Debug.Log(replaceImage.replacePNGName);
      Texture2D buttonSprite = (Texture2D) langAssetBundle.Load(replaceImage.replacePNGName);
      Sprite sprite = Sprite.Create(buttonSprite, new Rect(0, 0, buttonSprite.width, buttonSprite.height), new Vector2(0, 0));
      GameObject obj = viewlistGO.transform.FindChild(replaceImage.targetFolder + replaceImage.targetObj).gameObject;
      Image image = obj.GetComponent<Image>();
      image.sprite = sprite;
      //retryTextの画像だけサイズ変更をする
      if( replaceImage.replacePNGName.Equals( "06_alert_05_theanswer" ) ){
        float pixelscale = sprite.pixelsPerUnit * reductionUnit;//サイズ変更
        Vector2 newsize = new Vector2(sprite.bounds.size.x * pixelscale, sprite.bounds.size.y * pixelscale);
        obj.GetComponent<RectTransform>().sizeDelta = newsize;
      }
    }
  }
  //contentviewのタイトルを置き換える
  public enum eViewTitle{
    PrivacyPolicy = 0,//利用規約
    LicenseInformation,//ライセンス情報
    FAQ,//よくあるご質問
    TermsOfUsage,//プライバシーポリシー
    HowToPlay//遊び方
  }
  /// <summary>
  /// The enum value is used as an index into TitleImg, so the enum's order must match that list;
  /// the title image is set to the texture's full pixel size.
  /// </summary>
  public static void ReplaceContentWebViewTitle(eViewTitle titleID) 
  {
    if(!langAssetBundle)return;

    //差し替え対象のリスト
    LangData[] TitleImg = new LangData[] {
    new LangData("04_setting_07_privacypolicy", "ContentWebView/ReturnNavBar/", "LangStr"),//プライバシーポリシー
    new LangData("04_setting_08_licenseinformation", "ContentWebView/ReturnNavBar/", "LangStr"),//ライセンス情報
    new LangData("04_setting_05_frequentlyaskedquestions", "ContentWebView/ReturnNavBar/", "LangStr"),//よくあるご質問
    new LangData("04_setting_06_termsofusage", "ContentWebView/ReturnNavBar/", "LangStr"),//プライバー
    new LangData("03_howto", "ContentWebView/ReturnNavBar/", "LangStr") //遊び方
    };
    GameObject viewlistGO = GameObject.Find("UICamera/ViewList/");

    // Example: FAQ has value 2 and selects 04_setting_05_frequentlyaskedquestions.
    int ID = (int)titleID;
    Texture2D buttonSprite = (Texture2D) langAssetBundle.Load(TitleImg[ID].replacePNGName);
    Sprite sprite = Sprite.Create(buttonSprite, new Rect(0, 0, buttonSprite.width, buttonSprite.height), new Vector2(0, 0));
    GameObject obj = viewlistGO.transform.FindChild(TitleImg[ID].targetFolder + TitleImg[ID].targetObj).gameObject;
    Image image = obj.GetComponent<Image>();
    image.sprite = sprite;
    float pixelscale = sprite.pixelsPerUnit;
    Vector2 newsize = new Vector2(sprite.bounds.size.x * pixelscale, sprite.bounds.size.y * pixelscale);
    obj.GetComponent<RectTransform>().sizeDelta = newsize;

    Debug.Log("web view titleid:" + titleID);

    //FAQ表示のばあい操作文言を表示して,webviewのscrollviewの表示領域を変える
    if(titleID ==  eViewTitle.FAQ){
      Debug.Log("eViewTitle.FAQ");
      viewlistGO.transform.FindChild("ContentWebView/ReturnNavBar/LangStrInfo").gameObject.SetActive(true);
      ContentWebViewController ctrl = viewlistGO.transform.FindChild("ContentWebView/").GetComponent<ContentWebViewController>();
      ctrl.isFAQ = true;
      ctrl.top = 310;
      GameObject rect = viewlistGO.transform.FindChild("ContentWebView/Panel").gameObject;
      RectTransform _rect = rect.GetComponent<RectTransform>();
      _rect.offsetMax = new Vector2(_rect.offsetMax.x, -ctrl.top);
    }else{
      viewlistGO.transform.FindChild("ContentWebView/ReturnNavBar/LangStrInfo").gameObject.SetActive(false);
      ContentWebViewController ctrl = viewlistGO.transform.FindChild("ContentWebView/").GetComponent<ContentWebViewController>();
      ctrl.isFAQ = false;
      ctrl.top = 150;
      GameObject rect = viewlistGO.transform.FindChild("ContentWebView/Panel").gameObject;
      RectTransform _rect = rect.GetComponent<RectTransform>();
      _rect.offsetMax = new Vector2(_rect.offsetMax.x, -ctrl.top);
    }
  }

  //Alert内の文言を置き換える
  public static void ReplaceAlertStrings(eAlertMsg msgID)
  {
    // All entries write to a child named text in one of three alert views, so messages that share
    // a view replace each other's image.
    if(!langAssetBundle)return;

    //差し替え対象のリスト
    LangData[] replaceButtons = new LangData[] {
    new LangData("06_alert_popup_text_c", "SuccessAlertView/BG/", "text"),
    new LangData("06_alert_tryaccessing-", "ErrorAlertView/BG/", "text"),
    new LangData("06_alert_pleaseenterthe-", "ErrorAlertView/BG/", "text"),
    new LangData("06_alert_02_newdata-", "SuccessAlertView/BG/", "text"),
    new LangData("06_alert_02_datatransferhas-", "SuccessAlertView/BG/", "text"),
    new LangData("06_alert_03_anewappisavailable-", "SuccessAlertView/BG/", "text"),
    new LangData("06_alert_05_thiswillactivate-", "ParentAlertView/BG/", "text"),
    new LangData("06_alert_04_thiswillactivatethemailerproceed", "ParentAlertView/BG/", "text"),
    new LangData("06_alert_05_theanswer", "ParentAlertView/BG/", "text"),
    new LangData("06_alert_06_aproblemhas-", "ErrorAlertView/BG/", "text"),
    };
    // Example: MATCH_ERROR is 2 and selects 06_alert_pleaseenterthe- for ErrorAlertView/BG/text.
    int id = (int)msgID;
    Texture2D buttonSprite = (Texture2D) langAssetBundle.Load(replaceButtons[id].replacePNGName);
    Sprite sprite = Sprite.Create(buttonSprite, new Rect(0, 0, buttonSprite.width, buttonSprite.height), new Vector2(0, 0));
    string parentPath = replaceButtons[id].targetFolder + replaceButtons[id].targetObj;

    GameObject viewlistGO = GameObject.Find("UICamera/ViewList/");
    GameObject obj = viewlistGO.transform.FindChild(parentPath).gameObject;
    Image image = obj.GetComponent<Image>();
    image.sprite = sprite;
    // Uses the full pixel size with no reduction, so the text area takes each message image's own
    // dimensions.
    float pixelscale = sprite.pixelsPerUnit;
    Vector2 newsize = new Vector2(sprite.bounds.size.x * pixelscale, sprite.bounds.size.y * pixelscale);
    obj.GetComponent<RectTransform>().sizeDelta = newsize;
  }


  //起動時タップ画面に戻るボタンを置き換える
  public static void RelpaseButtonImage( ref GameObject button ) 
  {
    // There is no bundle check here, so SetAssetBundle must have been called first; only the
    // sprite changes, and the button's RectTransform size stays as it was.
    Texture2D buttonSprite = (Texture2D) langAssetBundle.Load("05_catch_05_01_menu");
    Sprite sprite = Sprite.Create(buttonSprite, new Rect(0, 0, buttonSprite.width, buttonSprite.height ), new Vector2(0, 0));
    button.GetComponent<Image>().sprite = sprite;
  }
}
