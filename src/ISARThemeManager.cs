/*
 * Drives a multi-page AR theme: it parses the theme JSON passed in from the platform, reads global
 * settings, instantiates "ARPage" prefab copies for pages as they are needed, plays one page at a
 * time, and moves between pages by vertical swipes, an auto-paging timer or JSON jump requests.
 * Loading is chained: LoadThemeData loads page 0, PageLoadCompleted plays it, and PlayPage
 * preloads the page after it. A switch records the target in willPlayPageID and dismisses the
 * current page; the page's disappear callback, PageDisappearAnimationComplated, then plays the
 * target or shows a loading animation until it finishes. currentPage, currentPageGameObject,
 * isPlayingPage and pagesArray are shared by all these paths.
 */
using UnityEngine;
using LitJson;
using System.Collections;
using System;
using System.Collections.Generic;

/*
 * ISARThemeManager, main behaviour of the ISAR Theme, every object belongs
 * to ISAR Theme will be bubing this object.
 * 
 */
public abstract class ISARThemeManager : MonoBehaviour
{
    //the video plane  image widget,  or ready  objects
    public GameObject mImageWidgetObject;
    public GameObject GifWidgetObject;
    public GameObject VideoWidgetObject;
    public GameObject TransparentVideoObject;
    public GameObject MusicWidgetObject;
    public GameObject RedPacketWidgetObject;

    private string animationInfoString;

    /// <summary>
    /// Address of the recognized theme image: LoadThemeImageAndSetTexture sets it to the local
    /// resource URL, then swaps in the local save path after a remote download, or the MD5-based
    /// URL when the download fails.
    /// </summary>
    private string themeImageURL; 

    /// <summary>
    /// Texture currently on themePlane; OnDestroy destroys it.
    /// </summary>
    private Texture2D themeTexture;

    private FastTexture2D fastWidgetTexture;

    /// <summary>
    /// The child named "ImageWidget", found in ISARThemeStart; it shows the theme image at half
    /// alpha and is the template cloned for the blur background.
    /// </summary>
    public GameObject themePlane;

    /// <summary>
    /// Clone of themePlane made by SetBlurBackgroundTexture, placed below the theme image.
    /// </summary>
    private GameObject blurImagePlan;

    //page Count
    protected int pageCount;
    /// <summary>
    /// Index of the page shown or about to show; PlayPage sets it, and so does
    /// PageDisappearAnimationComplated while a target page is still loading. Swipe bounds and the
    /// CurrentPageManager and CurrentPageObject lookups compare against it.
    /// </summary>
    public int currentPage;

    //Theme Data
    public JsonData themeData;

    /// <summary>
    /// Every instantiated page object, in the order LoadPage created them, which after jumps need
    /// not be page order; lookups search it linearly.
    /// </summary>
    public List<GameObject> pagesArray = new List<GameObject>();

    //scorll variables
    private  Vector2 mTouchStartPos;
    /// <summary>
    /// Set once a drag moves on a theme with more than one page; it gates drag-following and the
    /// swipe decision at release, and resetIsMove clears it 0.1 seconds after each release.
    /// </summary>
    private  bool isMoved = false;
    private bool isMoveJump = false;
    private bool isShowedPage = false; //every theme only show page view once

    /// <summary>
    /// Becomes true once a theme texture is applied; SetThemeAppear does nothing before then.
    /// </summary>
    private bool mThemeImageIsLoad = false;

    //-------------------page variables -----------------
    private bool autoPaging = false;
    /// <summary>
    /// From the JSON "turning_loop"; lets swipes wrap between the last and first pages and lets
    /// auto-paging wrap from the last page to page 0.
    /// </summary>
    protected bool pagingLoop = false;
    private bool isPreparePaging = false;
    private int[] pagingTimes;
    /// <summary>
    /// Index of the last page loaded on demand by JumpToPageWithPageID; -1 until that happens.
    /// </summary>
    public int wantToPageIndex = -1;
    /// <summary>
    /// Seconds SetUpAutoPaging waits; replaced by the playing page's own pagingTime when that page
    /// auto-pages.
    /// </summary>
    private float pagingTime = 10;

    /// <summary>
    /// Position and local rotation of the current page captured at touch start; each drag frame
    /// offsets from these baselines instead of from the previous frame.
    /// </summary>
    private Vector3 pagePos = Vector3.zero;
    private Vector3 pageAngle = Vector3.zero;
    
    /// <summary>
    /// Found by name in Start; its world y is the depth passed to ScreenToWorldPoint while
    /// dragging, so the drag branch of Update reads it.
    /// </summary>
    public GameObject cameraObject;
    /// <summary>
    /// On the first moved frame of a touch, scrollOffset stores the touch's world z so later frames
    /// measure the drag from that point; resetPosition marks that the baseline was taken.
    /// </summary>
    bool resetPosition=false;
    float scrollOffset=0;

    /// <summary>
    /// When false, Update ignores touches and JumpToPageWithPageID refuses to switch; changed
    /// through IsMovePage.
    /// </summary>
    protected bool isMovePage = true;
    /// <summary>
    /// Id of a page that was switched to while its widgets were still loading; cleared when a page
    /// other than index 0 plays.
    /// </summary>
    protected string willShowPageId = string.Empty;
    /// <summary>
    /// Negative when idle; JumpToPageWithPageID sets it to 0 and Update adds frame time to it,
    /// ignoring all touch input until it reaches 0.8 seconds.
    /// </summary>
    protected float moveTime = -1;

    //All theme pageIds
    private string[] pageIDsArray;
    /// <summary>
    /// Page that drags move and whose disappear state gates touch handling; it can point at a page
    /// whose widgets are still loading.
    /// </summary>
    public GameObject currentPageGameObject;

    //record the music objects to stop the music when moved page
    public List<GameObject> continueMusicObjects = new List<GameObject>();

    /// <summary>
    /// Id of the page a switch is heading to; PageDisappearAnimationComplated plays it once it is
    /// loaded and then clears it, and PageLoadCompleted plays it if it finishes loading later.
    /// </summary>
    private string willPlayPageID;
    /// <summary>
    /// Guard set by PlayPage; while true, PlayPage and the load callbacks do not start another
    /// page.
    /// </summary>
    public bool isPlayingPage = false;
    
	public void Awake ()
    {
    }

    /// <summary>
    /// Looks up the camera object by name; an override that skips base.Start leaves cameraObject
    /// unset, and the drag branch of Update reads it.
    /// </summary>
    protected virtual void Start () {
        cameraObject = GameObject.Find("ISARCamera");
	}

    /// <summary>
    /// Setting false in the middle of a drag snaps the current page back to its rest transform and
    /// ends the drag before paging is frozen.
    /// </summary>
    public bool IsMovePage {
        set {
            if (!value) {
                if (isMoved) {
                    if (currentPageGameObject != null) {
                        ResetPageTranform(currentPageGameObject);
                    }
                    isMoved = false;
                }
            }
            isMovePage = value;
        }
    }

    /// <summary>
    /// Pages the scroll control.
    /// When refreshing two-dimensional ,the page will not move.
    /// </summary>
    void Update() {
        if (!isMovePage) {
            return;
        }

        // A jump is under way: add frame time and swallow input until 0.8 seconds have passed,
        // then return moveTime to -1; at 60 fps that is about 48 skipped frames.
        if (moveTime >= 0) {
            moveTime += Time.deltaTime;
            if (moveTime >= 0.8f) {
                moveTime = -1;
            }
            return;
        }

        // Swiping is also off when the global paging switch is false or the derived manager
        // changes with tracking status.
        if (MyISARUnity.isSupportPaging == false) return;

        if (ISARThemeDerivedManager.Instance != null && ISARThemeDerivedManager.Instance.isChangeWithTrackingStatus) {
            return;
        }
        
        //one touch event
        if (Input.touchCount == 1 && MyISARUnity.arStatus == ARThemeStatus.STATUS_LOAD_FINISHED) {
            // A new gesture is ignored until the current page reports its disappear animation as
            // completed.
            if (currentPageGameObject != null) {
                bool disappearCompleted = currentPageGameObject.GetComponent<ISARPageManager>().PageDisappearAniCom;
                if (!disappearCompleted) {
                    return;
                }
            }
            Touch touch = Input.touches [0];
            switch (touch.phase) {
            // Touch start clears the drag state and captures the start point plus the page's
            // resting position and rotation as baselines.
            case TouchPhase.Began:
                resetPosition = false;
                scrollOffset = 0;
                isMoved = false;
                isMoveJump = false;
                mTouchStartPos = touch.position;
                if (currentPageGameObject != null) {
                    pagePos = currentPageGameObject.transform.position;
                    pageAngle = currentPageGameObject.transform.localEulerAngles;
                }
                break;
            case TouchPhase.Moved:
                UtilDebug.Log("moved" + pageCount + ",," + isMoved);
                // A drag counts as a page move only when the theme has more than one page.
                if (isMoved == false && pageCount > 1) {
                    isMoved = true;
                }
                if (!isMoveJump && currentPageGameObject!=null) {
                    //in unity  y is up and down -- use to a move front    y  z  ... z  is scollX
                    Vector3 touchPosition = Camera.main.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, cameraObject.transform.position.y));
                    // The first moved frame fixes the baseline z, so moveOffset below starts at 0
                    // rather than jumping by the touch's absolute world position.
                    if (!resetPosition) {
                        resetPosition = true;
                        scrollOffset = touchPosition.z;
                    }

                    //up and down dirction
                    Vector2 cur_position = touch.position;
                    // Direction comes from the whole gesture (current point against start point),
                    // not the last frame; a perfectly level drag counts as downward.
                    bool upDirction = cur_position.y - mTouchStartPos.y > 0 ? true : false;

                    ISARPageManager.MoveType moveType = currentPageGameObject.GetComponent<ISARPageManager>().moveType;
                    if (isMoved) {
                        float moveOffset = touchPosition.z - scrollOffset;
                        bool showMoveAction = false;
                        // The page follows the finger only toward a page it can reach: down needs
                        // a previous page, up needs a next page or the last page with looping. A
                        // downward drag on page 0 with looping is not followed here, though
                        // release can still wrap it.
                        if (!upDirction && currentPage > 0) {
                            //attention : when the page moves ,page`s y position will change
                            currentPageGameObject.transform.position = new Vector3(currentPageGameObject.transform.position.x, currentPageGameObject.transform.position.y, pagePos.z + moveOffset);
                            showMoveAction = true;
                        } else if (upDirction && currentPage < pageCount - 1) {
                            currentPageGameObject.transform.position = new Vector3(currentPageGameObject.transform.position.x, currentPageGameObject.transform.position.y, pagePos.z + moveOffset);
                            showMoveAction = true;
                        } else if (upDirction && currentPage == pageCount - 1 && pagingLoop) {
                            currentPageGameObject.transform.position = new Vector3(currentPageGameObject.transform.position.x, currentPageGameObject.transform.position.y, pagePos.z+ moveOffset);
                                showMoveAction = true;
                        }
                            
                        // The >= comparison makes MOVE_SCALE and every later MoveType value scale
                        // the page; only MOVE_ROTATE_SCALE also rotates it.
                        if (moveType >= ISARPageManager.MoveType.MOVE_SCALE && showMoveAction) {
                            //calculate the scorll offset, and scale, if it is bigger than 1, we should recale these
                            float percentage = 1-Mathf.Abs(moveOffset) / 10;
                                percentage = Mathf.Max(percentage,0.9f);
                            if (currentPageGameObject.transform.localScale.x > 0.2f){
                                currentPageGameObject.transform.localScale *= percentage;
                            }
                            
                            //rotate
                            if(moveType == ISARPageManager.MoveType.MOVE_ROTATE_SCALE){
                                  // Rotation is set from the start angle plus the offset on every
                                  // frame, so unlike scale it does not accumulate.
                                  currentPageGameObject.transform.localEulerAngles = new Vector3(currentPageGameObject.transform.localEulerAngles.x, pageAngle.y+moveOffset, currentPageGameObject.transform.localEulerAngles.z);
                            }
                        }
                    }
                }
                break;
            case TouchPhase.Ended:
                // Only a drag that actually moved is judged as a swipe on release.
                if(isMoved && !isMoveJump){
                    PageScorllControl(touch);   
                }
                break;
            default: break;
            }

        }

        // With two or more touches, the swipe is judged when the first two both end in the same
        // frame, using touch 0; this path does not check isMoved or the load status.
        if (Input.touchCount > 1) {
            if (Input.GetTouch(0).phase == TouchPhase.Ended) {
                if (Input.GetTouch(1).phase == TouchPhase.Ended) {
                    PageScorllControl(Input.GetTouch(0));
                }
            }
        }
    }

    /// <summary>
    /// Clears isMoved a tenth of a second after the release instead of at once.
    /// </summary>
    IEnumerator resetIsMove() {
        yield return new WaitForSeconds(0.1f);
        isMoved = false;
    }

    /// <summary>
    /// Just only Two Dirction Control the Page`s Scroll
    /// </summary>
    void PageScorllControl(Touch touch){
        // A release counts as a swipe when sideways travel is at most half the screen width and
        // total travel is at least a fifth of the screen height. Example: on a 1080x1920 screen, a
        // release 500 px above the start and 100 px to the side passes (distance about 510 >= 384,
        // 100 <= 540) and goes to the next page.
        Vector2 cur_position = touch.position;
        //Direction
        float distance = Vector2.Distance(cur_position, mTouchStartPos);
        float offset_x = Mathf.Abs(cur_position.x - mTouchStartPos.x);
        bool upDirction = cur_position.y - mTouchStartPos.y > 0 ? true : false;

        // Upward means next page and downward means previous; at either end, looping wraps by page
        // id, and any other release snaps the current page back.
        if (offset_x <= Screen.width / 2 && distance >= Screen.height / 5 && pageCount>1
            && ((upDirction && currentPage != pageCount - 1) || (!upDirction && currentPage != 0))) {
            TryToPlayPage(upDirction, true);
        } else if (offset_x <= Screen.width / 2 && distance >= Screen.height / 5 && pageCount > 1 && upDirction == true && currentPage == pageCount - 1 && pagingLoop) {
            //Jump To Page`s index is 0
            string pageID = GetPageIDWithPageIndex(0) ;
            JumpToPageWithPageID(pageID, true);
        } else if (offset_x <= Screen.width / 2 && distance >= Screen.height / 5 && pageCount > 1 && upDirction == false && currentPage == 0 && pagingLoop) {
            //Jump To Page`s Index is PageCount -1 
            string pageID = GetPageIDWithPageIndex(pageCount - 1)  ;
            JumpToPageWithPageID(pageID, true);
        } else if (currentPageGameObject != null) {
            ResetPageTranform(currentPageGameObject);
        }

        // Started on every release, snap-backs included, so isMoved is always cleared afterwards.
        StartCoroutine(resetIsMove());
    }

	/*
     * When check the Image position, we will appear the object, after find image
     * we should hidden this object.
     * */
    public void ISARThemeStart()
    {
        // Expects a child named "ImageWidget" and hides it until a texture loads. The waiting
        // status goes to the platform unless arplayMode is MODE_DEPEND_ON and themeMode is not
        // UnAR_MODE.
        themePlane = transform.Find ("ImageWidget").gameObject;
        themePlane.SetActive(false);
        //Called to Normal AR Mode
        if (MyISARUnity.arplayMode != ARPlayMode.MODE_DEPEND_ON || MyISARUnity.themeMode == ThemeMode.UnAR_MODE)
            UnityToPlatform.U2PIASRThemeStatus (ARThemeStatus.STATUS_WAITTING_INFOMATION);
    }

    /// <summary>
    /// Platform pass animation_info string to unity, jsondata
    /// </summary>
    /// <param name="animationInfomationString">Cloud animation info in string</param>
    public void LoadThemeData(string animationInfomationString)
    {
        UtilDebug.Log("LoadThemeData animationInfomationString  : " + animationInfomationString);
        
        // A null string does nothing; otherwise the load status is reported and the load-then-play
        // chain begins with page 0.
        if (animationInfomationString != null)
        {
            UnityToPlatform.U2PIASRThemeStatus(ARThemeStatus.STATUS_LOAD_INFOMATION);
            // themeData has to be set first because LoadPageInfo and LoadPage both read it.
            this.themeData = JsonMapper.ToObject(animationInfomationString);

            this.LoadPageInfo();
            this.LoadPage(0);
        }
    }

    public void LoadPageInfo()
    {
        // Every key is optional: a missing key leaves the matching global value unchanged, while
        // picture_angle axes that are missing default to 0. The casts expect the JSON value to be
        // of the matching type.
        JsonData jsonData = themeData;
        IDictionary dictionary = jsonData;

        if (dictionary.Contains("topic_name"))
        {
            MyISARUnity.themeTitle = (string)jsonData["topic_name"];
        }

        if (dictionary.Contains("turning_loop"))
        {
            pagingLoop = (bool)jsonData["turning_loop"];
        }

        if (dictionary.Contains("ar_img_size"))
        {
            MyISARUnity.ResolvingThemeARImageSize((string)jsonData["ar_img_size"]);
        }

        // recognized image angle
        int xAngle = 0;
        int zAngle = 0;
        int yAngle = 0;
        if (dictionary.Contains("picture_angle"))
        {
			JsonData pictureAngle = jsonData ["picture_angle"];
			IDictionary pictureAngleDic = pictureAngle;
            if (pictureAngleDic.Contains("rotate_x"))
            {
                xAngle = (int)pictureAngle["rotate_x"];
            }
            if (pictureAngleDic.Contains("rotate_y"))
            {
                yAngle = (int)pictureAngle["rotate_y"];
            }
            if (pictureAngleDic.Contains("rotate_z"))
            {
                zAngle = (int)pictureAngle["rotate_z"];
            }
        }

        // Axes go in as (x, z, y): rotate_z fills the vector's y slot and rotate_y its z slot.
        // Example: rotate_x 90, rotate_y 10, rotate_z 30 gives (90, 30, 10).
        MyISARUnity.picture_angle = new Vector3(xAngle, zAngle, yAngle);

        if (dictionary.Contains("show_topic"))
        {
            bool showTopic = (bool)jsonData["show_topic"];
            MyISARUnity.themeImageHidden = !showTopic;
        }

        // With tracking lost, the theme is turned by the picture angle plus the yaw of the
        // ISARDerivedBehaviour object; otherwise its local rotation is cleared.
        if (MyISARUnity.trackingStatus == TrackingStatus.LOST)
        {
            gameObject.transform.localEulerAngles = MyISARUnity.picture_angle + new Vector3(0, ISARDerivedBehaviour.Instance.gameObject.transform.eulerAngles.y, 0);
        }
        else
        {
            gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
        }

        // 当前模板主题素材ID
        if (dictionary.Contains("topic_source_id"))
        {
            MyISARUnity.themeTopicID = (string)jsonData["topic_source_id"];
        }
    }

    /// <summary>
    /// Started and stopped by name from PlayPage and DismissCurrentPage. After pagingTime seconds
    /// it moves one page forward if auto-paging and paging are still on; on the last page it wraps
    /// to page 0 only when pagingLoop is set. These jumps pass isTouch false.
    /// </summary>
    IEnumerator SetUpAutoPaging() {
        yield return new WaitForSeconds(pagingTime);
        
        if (autoPaging && isMovePage) {
            if (currentPage == pageCount-1) {
                if (pagingLoop) {
                    string page_id = GetPageIDWithPageIndex(0);
                    JumpToPageWithPageID(page_id, false);
                }
            }else {
                    TryToPlayPage(true, false);
            }
        }
    }

    /// <summary>
    /// 加载每一页
    /// </summary>
    public void LoadPage(int pageIndex)
    {
        

        // Three outcomes: a non-empty topic_data array gives one new ARPage for pageIndex;
        // topic_data that is empty or not an array loads only the theme image (for index 0) and
        // removes the loading animation; no topic_data at all loads the theme image and reports
        // the load finished with a page count of 0.
        IDictionary dictionary = themeData;
        if (dictionary.Contains("topic_data"))
        {
            JsonData pages = themeData["topic_data"];
            if (pages.IsArray && pages.Count > 0)
            {
                pageCount = pages.Count;
                // Page ids are gathered once, on the first call, in topic_data order, so an id's
                // position equals its page index.
                if (pageIDsArray == null)
                {
                    pageIDsArray = new string[pageCount];
                    for (int i = 0; i < pageCount; i++ )
                    {
                        JsonData page = pages[i];
                        string pageID = (string)page["page_id"];
                        pageIDsArray[i] = pageID;
                    }
                }

                // pageIndex is not range-checked here; the callers in this class keep it below
                // pageCount.
                JsonData selectedPage = pages[pageIndex];
                GameObject page_object = (GameObject)Instantiate(Resources.Load("ARPage"));
                ISARPageManager pageManager = page_object.GetComponent<ISARPageManager>();
                if (pageManager)
                {
                    // Callbacks are wired before loading starts, so the page's load and disappear
                    // events reach PageLoadCompleted and PageDisappearAnimationComplated.
                    pageManager.pageLoadCompletedHander = PageLoadCompleted;
                    pageManager.pageDisappearAnimationComplatedHandle = PageDisappearAnimationComplated;
                    pageManager.pageIndex = pageIndex;
                    pageManager.LoadPageFromJsonData(selectedPage);
                }
                // The new page is parented under the theme, reset to the local origin with no
                // rotation and unit scale, and then tracked in pagesArray.
                page_object.transform.parent = gameObject.transform;
                ResetPageTranform(page_object);
                pagesArray.Add(page_object);
            }
            else if(pageIndex==0){
                StartCoroutine(LoadThemeImageAndSetTexture(null));
                LoadLoadingAniamtion(false);
            }
        }
        else {
            StartCoroutine(LoadThemeImageAndSetTexture(null));
            // Stopping by name first means only one half-second close timer is running.
            StopCoroutine("CloseLoadingAnims");
            StartCoroutine("CloseLoadingAnims");
            UnityToPlatform.U2PIASRThemeStatus(ARThemeStatus.STATUS_LOAD_FINISHED);
            UnityToPlatform.ActiveISARShowPageView(0);
            
            if (MyISARUnity.themeMode == ThemeMode.UnAR_MODE && ISARDerivedBehaviour.Instance.isSupportFreeMode)
                ISARDerivedBehaviour.Instance.FreeMode = true;
        }
    }

    IEnumerator LoadThemeImageAndSetTexture(AssetBundle assetBundle)
    {
        // Reads width, height and ar_md5 from the theme root after the end of the current frame;
        // the size is recorded even when the theme image is hidden.
        yield return new WaitForEndOfFrame();
        //load image who should be recgnize
        JsonData themePictureData = themeData;
        // LitJson keeps whole numbers as int, so IsInt picks the matching cast; both 800 and 800.5
        // end up as doubles.
        double pictureWidth = themePictureData["width"].IsInt ? (int)themePictureData["width"] : (double)themePictureData["width"];
        double pictureHeight = themePictureData["height"].IsInt ? (int)themePictureData["height"] : (double)themePictureData["height"];
        
        MyISARUnity.themeImageSize = new Vector2((float)pictureWidth, (float)pictureHeight);

        // ar_md5 is the key both for the asset inside a bundle and for the local resource paths.
        string resourceMD5 = (string)themePictureData["ar_md5"];
        themeImageURL = MyISARUnity.ResourceURLLocal(resourceMD5);

        // When show_topic was false nothing is loaded and no texture is set.
        if (!MyISARUnity.themeImageHidden)
        {
            //check has contains java_resource_path first
            bool needDownload = true;
            // The asset bundle is tried first; if it holds the texture, that texture is written to
            // a local file when the theme URL is remote, and the download step is skipped.
            if (assetBundle != null && assetBundle.Contains(resourceMD5))
            {
                needDownload = false;
                AssetBundleRequest abRequest = assetBundle.LoadAssetAsync(resourceMD5,
                                                        typeof(Texture2D));
                yield return abRequest;
                Texture2D tempTexture = (Texture2D)abRequest.asset;
                string imagePath = MyISARUnity.GetResourceLocalPath(resourceMD5, true);
                if (MyISARUnity.URLIsRemote(themeImageURL))
                {
                    imagePath = MyISARUnity.GetResourceLocalPath(resourceMD5, true);
                    MyISARUnity.WriteTextureToFile(tempTexture, imagePath);
                }

                SetThemeImageTexture(tempTexture);
            }

            // Otherwise the image is fetched with WWW: on success a remote URL is replaced by the
            // saved local path; on error the URL becomes the MD5-based one and this call sets no
            // texture.
            if (needDownload)
            {
                themeImageURL = MyISARUnity.ResourceURLLocal(resourceMD5);
                WWW imageRequest = new WWW(themeImageURL);

                yield return  imageRequest;
                if (imageRequest.error == null)
                {
                    if (MyISARUnity.URLIsRemote(themeImageURL))
                    {
                        themeImageURL = MyISARUnity.GetResourceSavePath(resourceMD5, themeImageURL);
                        MyISARUnity.WriteTextureToFile(imageRequest.texture, themeImageURL);
                    }

                    SetThemeImageTexture(imageRequest.texture);
                }
                else
                {
                    themeImageURL = MyISARUnity.GetResourceURLWithMD5(resourceMD5, false);
                }
                // The request is disposed only after its texture has been passed to
                // SetThemeImageTexture.
                imageRequest.Dispose();
                imageRequest = null;
            }
        }
    }

    /// <summary>
    /// Removes the loading animation half a second after a page-less theme reports its load
    /// finished.
    /// </summary>
    IEnumerator CloseLoadingAnims()
    {
        yield return new WaitForSeconds(0.5f);
        LoadLoadingAniamtion(false);
    }

    private void SetThemeImageTexture(Texture2D imageTexture)
    {
        // The plane is tinted white at half alpha, scaled by the negated theme size on x and z,
        // and placed one unit below the theme. Its visibility then goes through SetThemeAppear,
        // passing whether tracking is lost.
        themeTexture = imageTexture;

        this.themePlane.GetComponent<Renderer>().material.mainTexture = themeTexture;
        this.themePlane.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0.5f);
        themePlane.transform.localScale = new Vector3(-MyISARUnity.arThemeSize.x, 1, -MyISARUnity.arThemeSize.y);

        //modify the y axis of theme image
        themePlane.transform.localPosition = new Vector3(0, -1, 0);

        mThemeImageIsLoad = true;

        //show or hidden the image
        SetThemeAppear(MyISARUnity.trackingStatus == TrackingStatus.LOST);
    }

    /// <summary>
    /// Forces the signs of x and z scale, negative when flipped and positive otherwise, keeping
    /// their sizes; y is set to 1. Repeating a call with the same flag changes nothing.
    /// </summary>
    public void FlipTheme(bool isFlip)
    {
        Vector3 localScale = transform.localScale;
        if (isFlip)
        {
            transform.localScale = new Vector3(-Mathf.Abs(localScale.x), 1, -Mathf.Abs(localScale.z));
        }
        else
        {
            transform.localScale = new Vector3(Mathf.Abs(localScale.x), 1, Mathf.Abs(localScale.z));
        }
    }

    /// <summary>
    /// Clones themePlane, gives the clone the platform-processed texture, and places it at y -1.5,
    /// below the theme image at -1. When the platform returns no texture, nothing is created.
    /// </summary>
    public void SetBlurBackgroundTexture(string imagePath, int width, int height)
    {
        Texture2D texture = UnityToPlatform.ActiveISARProcessBlurImage(imagePath, width, height);
        if (texture != null)
        {
            blurImagePlan = Instantiate<GameObject>(themePlane);
            if (blurImagePlan != null)
            {
                blurImagePlan.transform.parent = transform;
                blurImagePlan.GetComponent<Renderer>().material.mainTexture = texture;
                blurImagePlan.transform.localPosition = new Vector3(0.0f, -1.5f, 0);
                if (MyISARUnity.arThemeSize.x > MyISARUnity.arThemeSize.y)
                {
                    // Themes wider than tall take their size from the theme width. Example: theme
                    // 4x3 on a 1080x1920 screen gives length 5.333, height1 9.481, width1 16.856,
                    // so scale (-16.856, 1, 9.481).
                    float length = MyISARUnity.arThemeSize.x / 0.75f;
                    float height1 = length * Screen.height / Screen.width;
                    float width1 = length * height1 / MyISARUnity.arThemeSize.y;
                    blurImagePlan.transform.localScale = new Vector3(-width1, 1, height1);
                }
                else
                {
                    float width2 = MyISARUnity.arThemeSize.x / 0.75f;
                    float height2 = MyISARUnity.arThemeSize.y / 0.75f;
                    float aspectDiff = width2 / height2 - ((float)Screen.width) / ((float)Screen.height);
                    // Otherwise the theme aspect is compared with the screen aspect. Example:
                    // theme 3x4 on a 1080x1920 screen gives width2 4 and height2 5.333; 0.75 -
                    // 0.5625 > 0, so width3 = 7.111 and height3 = 5.333, and the scale is (-5.333,
                    // 1, 7.111).
                    if (aspectDiff > 0)
                    {
                        float width3 = width2 * Screen.height / Screen.width;
                        float height3 = width2 * width3 / height2;
                        blurImagePlan.transform.localScale = new Vector3(-height3, 1, width3);
                    }
                    else
                    {
                        float width3 = height2 * Screen.width / Screen.height;
                        float height3 = height2 * width3 / width2;
                        blurImagePlan.transform.localScale = new Vector3(-width3, 1, height3);
                    }
                }
            }
        }
        
    }
	
    /// <summary>
    /// Another way in: it applies an already loaded native texture through the same path the
    /// coroutine uses.
    /// </summary>
    public void ThemeImageAsyncLoadTextureFinished(FastTexture2D t)
    {
        SetThemeImageTexture(t.NativeTexture);
    }
    public void LoadThemeImageWithAssetBundle(AssetBundle assetBundle)
    {
        StartCoroutine(LoadThemeImageAndSetTexture(assetBundle));
    }

    /// <summary>
    /// Loads the following page and stops at the last index, so calling it after each load brings
    /// in the remaining pages in order.
    /// </summary>
    public void PageLoadedWithPageIndex(int pageIndex)
    {
        if (pageIndex < pageCount - 1)
        {
            LoadPage(pageIndex + 1);
        }
    }

    /// <summary>
    /// Does nothing when there is no ISARDerivedManager instance.
    /// </summary>
    private void LoadLoadingAniamtion(bool loading)
    {
        if (ISARDerivedManager.Instance)
        {
            if (loading)
            {
                ISARDerivedManager.Instance.LoadLoadingAnimationObject();
            }
            else
            {
                ISARDerivedManager.Instance.DestoryLoadingAnimationObject();
            }
        }
    }

    #region --- Page Control ----

    protected void TryToPlayPage(bool nextPage, bool isTouch)
    {
        // Steps one index forward or back and drops targets outside 0..pageCount-1; wrapping is
        // left to the callers. Example: with 3 pages, index 2 going forward gives 3 and returns.
        int willPlayPageIndex = nextPage ? currentPage + 1 : currentPage - 1;

        if (willPlayPageIndex<0 || willPlayPageIndex>=pageCount) {
            return;
        }

        string pageID = GetPageIDWithPageIndex(willPlayPageIndex);

        JumpToPageWithPageID(pageID, isTouch);
    }

    public void JumpToPageWithPageID(string pageID, bool isTouch)
    {
        //refresh Two-Dimensional
        if (!isMovePage) {
            return;
        }
        // The 0.8-second input block in Update starts here, even when the id turns out to be
        // unknown and no switch happens.
        moveTime = 0;

        ISARPageManager pageManager = GetPageManagerWithPageID(pageID);
        if (pageManager != null)
        {
            JumpToPage2(pageID, isTouch);
        }
        else
        {
            //Let`s load the page, and wait it load completed, 
            //then we `ll jump to the page
            int pageIndex = GetPageIndexWithPageID(pageID);
            if (pageIndex != -1)
            {
                wantToPageIndex = pageIndex;
                // The page is loaded and the current page dismissed in the same call; if the new
                // page is not ready yet, PageDisappearAnimationComplated shows the loading state
                // and PageLoadCompleted plays it later.
                LoadPage(pageIndex);

                JumpToPage2(pageID, isTouch);
            }
        }
    }

    private void JumpToPage2(string pageID, bool isTouch)
    {//will called when load the page sucessed, or find the page already prepare
        // A null id keeps the earlier target, so the dismissal resolves to whatever page was
        // already pending.
        if (pageID != null)
        {
            willPlayPageID = pageID;
        }

        DismissCurrentPage(isTouch);
    }

    private void DismissCurrentPage(bool isTouch)
    {
        //disout the page view
        GameObject pageObject = CurrentPageObject();
        if (pageObject != null)
        {
            ISARPageManager cpm = pageObject.GetComponent<ISARPageManager>();
            if (cpm != null)
            {
                if (cpm.allWidgetLoaded && pageObject.activeInHierarchy)
                {
                    cpm.DisappearPage(isTouch);
                    StopCoroutine("SetUpAutoPaging");
                }
                else
                {
                    StopCoroutine("SetUpAutoPaging");
                    //Stop Request
                    if (cpm.pageIndex != 0 && !cpm.allWidgetLoaded)
                    {
                        PageDisappearAnimationComplated(cpm);
                    }
                    
                }
            }
        }
    }

    public void PlayPage(ISARPageManager pageManager)
    {
        // Activates the page, makes it current, resets its transform and calls its own PlayPage;
        // while isPlayingPage stays set, no other page starts.
        if (pageManager && !isPlayingPage)
        {
            isPlayingPage = true;
            MyISARUnity.StopCustomAudio();
            pageManager.gameObject.SetActive(true);
            currentPageGameObject = pageManager.gameObject;
            currentPage = pageManager.pageIndex;
            ResetPageTranform(currentPageGameObject);
            pageManager.PlayPage();

            //paging Animation
            autoPaging = pageManager.autoPaging;
            if (autoPaging)
            {
                pagingTime = pageManager.pagingTime;
                // An auto-page timer starts unless this is the last page without looping; pages
                // without auto-paging stop any pending timer. Example: 3 pages, no loop, index 2
                // with autoPaging starts no timer.
                if (currentPage == pageCount-1 && !pagingLoop)
                {
                    isPreparePaging = false;
                }
                else
                {
                    isPreparePaging = true;
                }
            }
            else
            {
                isPreparePaging = false;
                StopCoroutine("SetUpAutoPaging");
            }

            if (isPreparePaging)
            {
                isPreparePaging = false;
                StartCoroutine("SetUpAutoPaging");
            }

            // The first play of page 0 reports the whole theme as loaded, once per manager, with
            // the page count; later pages only clear the loading animation and the pending-show
            // id.
            if (pageManager.pageIndex == 0)
            {
                if (!isShowedPage)
                {
                    isShowedPage = true;
                    //Platform`ll call show loading animation
                    UnityToPlatform.U2PIASRThemeStatus(ARThemeStatus.STATUS_LOAD_FINISHED);
                    UnityToPlatform.ActiveISARShowPageView(pageCount);
                    if (MyISARUnity.themeMode == ThemeMode.UnAR_MODE && ISARDerivedBehaviour.Instance.isSupportFreeMode)
                        ISARDerivedBehaviour.Instance.FreeMode = true;
                }
            }
            else {
                LoadLoadingAniamtion(false);
                willShowPageId = string.Empty;
            }
            //pre-load the page which after the current page
            if (pageManager.pageIndex + 1 < pageCount && pagesArray.Count < pageCount)
            {
                // Preloads only the next page, and only while some pages are not yet instantiated;
                // appending string.Empty turns a null id into an empty one before the lookup.
                ISARPageManager nextPageManager = GetPageManagerWithPageID(GetPageIDWithPageIndex(pageManager.pageIndex + 1) + string.Empty);
                if (nextPageManager == null) {
                    LoadPage(pageManager.pageIndex + 1);
                }
            }
        }
    }

    /// <summary>
    /// Sets the theme appear.
    /// </summary>
    /// <param name="appear">appear flag True or False string</param>
    public void SetThemeAppear(string appear)
    {
        // Only the exact lowercase string "true" shows the theme and any other string hides it; a
        // null string throws on Equals.
        SetThemeAppear(appear.Equals("true"));
    }

    /// <summary>
    /// To  show or hidden the theme when the image target is apear or disappear
    /// </summary>
    /// <param name="appear">Appear.</param>
    /// 
    public void SetThemeAppear(bool appear)
    {
        // Ignored until a theme texture has been applied. If show_topic did not hide the image,
        // the plane follows the flag only in IMAGE track mode and is hidden in every other mode.
        if (mThemeImageIsLoad && themePlane != null)
        {
            //must in 2d mode
            bool isImageTrackMode = true;
            if (YXSLAMVARManager.ISARGetTrackMode() != TrackMode.IMAGE)
            {
                isImageTrackMode = false;
            }

            if (!MyISARUnity.themeImageHidden)
            {
                if (isImageTrackMode)
                {
                    themePlane.SetActive(appear);
                }
                else
                {
                    themePlane.SetActive(false);
                }
            }
        }

    }

    public void JumpToPage(string actionString)
    {
        // Reads the target id from the "page_index" key as a string and jumps with isTouch false
        // unless that page is already current or already pending; currentPageGameObject has to be
        // set by then.
        JsonData jsonData = JsonMapper.ToObject(actionString);
        if (jsonData != null)
        {
            IDictionary dictionary = jsonData;
            if (dictionary.Contains("page_index"))
            {
                string page_id = (string)jsonData["page_index"];
                string currentPageId = currentPageGameObject.GetComponent<ISARPageManager>().pageID;
                if (page_id != null && willPlayPageID != page_id && currentPageId != page_id)
                {
                    JumpToPageWithPageID(page_id, false);
                }
            }
        }
    }


    public void TriggerAction(string actionString)
    {
        // Builds one TriggerAction for each non-null element of "triggers", holding its widget_id
        // and one WidgetGroupAnimation parsed from the same element. It then starts those
        // animations on the matching widget of the page at currentPage; triggers with no matching
        // widget on that page have no effect.
        JsonData jsonData = JsonMapper.ToObject(actionString);
        IDictionary dictionary = jsonData;
        if (dictionary.Contains("triggers"))
        {
            List<TriggerAction> triggerActions = null;
            JsonData triggers = jsonData["triggers"];
            if (triggers.IsArray && triggers.Count > 0)
            {
                triggerActions = new List<TriggerAction>();
                for (int i = 0; i < triggers.Count; i++)
                {
                    JsonData triggerData = triggers[i];
                    if (triggerData != null)
                    {
                        TriggerAction triggerAction = new TriggerAction();
                        IDictionary tADic = triggerData;
                        if (tADic.Contains("widget_id"))
                        {
                            string widget_id = (string)triggerData["widget_id"];
                            triggerAction.triggerWidgetID = widget_id;
                        }

                        WidgetGroupAnimation widgetGroupAnimation = new WidgetGroupAnimation();
                        widgetGroupAnimation.LoadGroupAnimation(triggerData);


                            triggerAction.widgetTriggerAnimations.Add(widgetGroupAnimation);
                        
                        triggerActions.Add(triggerAction);
                    }
                }
            }

            if (triggerActions != null && triggerActions.Count > 0)
            {
                ISARPageManager pageManager = CurrentPageManager();
                if (pageManager)
                {
                    for (int i = 0; i < triggerActions.Count; i++)
                    {
                        TriggerAction action = triggerActions[i];
                        string triggerWidgetID = action.triggerWidgetID;
                        for (int j = 0; j < pageManager.widgetsArray.Count; j++)
                        {
                            GameObject widgetObject = pageManager.widgetsArray[j];
                            ISARWidgetManager widgetManager = widgetObject.GetComponent<ISARWidgetManager>();
                            // Each widget object has to carry an ISARWidgetManager with a widget;
                            // the break means only the first match for each trigger is animated.
                            if (widgetManager.widget.widgetID.Equals(triggerWidgetID))
                            {
                                if (action.widgetTriggerAnimations != null && action.widgetTriggerAnimations.Count > 0)
                                {
                                    StartCoroutine(widgetManager.MakeWidgetTriggerAnaimation(action.widgetTriggerAnimations));
                                }

                                break;
                            }
                        }
                    }
                }
            }
        }

    }
    #endregion

    /// <summary>
    /// Linear search over the ids LoadPage gathered; returns -1 when the id is absent. pageIDsArray
    /// exists only after a page load that found topic_data.
    /// </summary>
    private int GetPageIndexWithPageID(string page_id)
    {
        int index = -1;
        for (int i = 0; i < pageIDsArray.Length; i++)
        {
            string _tempPageID = pageIDsArray[i];
            if (_tempPageID.Equals(page_id))
            {
                index = i;
                break;
            }
        }
        return index;
    }

    /// <summary>
    /// Only the upper bound is checked: an index at or past the end gives null.
    /// </summary>
    public string GetPageIDWithPageIndex(int page_index)
    {
        if (page_index >= pageIDsArray.Length)
        {
            return null;
        }
        else
        {
            return pageIDsArray[page_index];
        }
    }

    /// <summary>
    /// Returns the first page in pagesArray whose manager's pageID matches exactly, or null.
    /// </summary>
    private ISARPageManager GetPageManagerWithPageID(string page_id)
    {
        for (int i = 0; i < pagesArray.Count; i++)
        {
            GameObject pageObj = pagesArray[i];
            ISARPageManager pageManager = pageObj.GetComponent<ISARPageManager>();
            if (pageManager && pageManager.pageID.Equals(page_id))
            {
                return pageManager;
            }
        }
        return null;
    }

    /// <summary>
    /// Matches by currentPage, so while a jump waits on a loading page this returns that loading
    /// page.
    /// </summary>
    private ISARPageManager CurrentPageManager()
    {
        for (int i = 0; i < pagesArray.Count; i++)
        {
            GameObject pageObj = pagesArray[i];
            ISARPageManager pageManager = pageObj.GetComponent<ISARPageManager>();
            if (pageManager && pageManager.pageIndex == currentPage)
            {
                return pageManager;
            }
        }
        return null;
    }

    /// <summary>
    /// Same lookup as CurrentPageManager, returning the page object instead of its manager.
    /// </summary>
    protected GameObject CurrentPageObject() {
        for (int i = 0; i < pagesArray.Count; i++) {
            GameObject pageObj = pagesArray[i];
            ISARPageManager pageManager = pageObj.GetComponent<ISARPageManager>();
            if (pageManager && pageManager.pageIndex == currentPage) {
                return pageObj;
            }
        }
        return null;
    }

    #region --------Page Callback Function -------
    /// <summary>
    /// Decides what a freshly loaded page does: page 0, the current page or the pending jump target
    /// plays if nothing is playing; any other page is deactivated and stays in pagesArray until a
    /// jump plays it.
    /// </summary>
    public void PageLoadCompleted(ISARPageManager pageManager)
    {
        if (pageManager.pageIndex == 0 || pageManager.pageIndex == currentPage) 
        {
            //first page
            if (isPlayingPage == false)
            {
                PlayPage(pageManager);
            }
        }else if (willPlayPageID != null && willPlayPageID.Equals(pageManager.pageID))
        {
            //when load one page completed, check the willPlayPageID changed
            if (isPlayingPage == false)
            {
                PlayPage(pageManager);
            }
        }
        else
        {
            //Not the the first page, we should hidden every page first
            pageManager.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// After half a second, resets the gyro controller of the ISARDerivedBehaviour instance.
    /// </summary>
    IEnumerator checkModelHave()
    {
        yield return new WaitForSeconds(0.5f);
        ISARDerivedBehaviour.Instance.ResetGyroController();
    }

    /// <summary>
    /// Continues a switch once the old page is gone. A fully loaded target is reported to the
    /// platform, played, and cleared from willPlayPageID. A target still loading is reported, gets
    /// the loading animation, and becomes current so PageLoadCompleted plays it when done; an
    /// interrupted download restarts. A target not yet in pagesArray leaves everything as it was.
    /// </summary>
    public void PageDisappearAnimationComplated(ISARPageManager pageManager)
    {
        if (willPlayPageID != null)
        {
            ISARPageManager willPageManager = GetPageManagerWithPageID(willPlayPageID);
            if (willPageManager != null && willPageManager.allWidgetLoaded)
            {
                UnityToPlatform.ActiveISARThemeUpdatePageTo(willPageManager.pageIndex);

                LoadLoadingAniamtion(false);

                if (isPlayingPage == false)
                {
                    PlayPage(willPageManager);
                }
                willPlayPageID = null;
            }
            else if (willPageManager != null && !willPageManager.allWidgetLoaded) {
                UnityToPlatform.ActiveISARThemeUpdatePageTo(willPageManager.pageIndex);

                LoadLoadingAniamtion(true);

                currentPageGameObject = willPageManager.gameObject;
                currentPage = willPageManager.pageIndex;
                
                //record the will show page id
                willShowPageId = willPlayPageID;
                
                if (willPageManager.downloadBeInterrupt) {
                    willPageManager.downloadBeInterrupt = false;
                    StartCoroutine(willPageManager.LoadPageWidgets());
                }
            }
        }
    }
    
    /// <summary>
    /// Read-only view of the id recorded while a switched-to page was still loading.
    /// </summary>
    public string WillShowPageId{
        get{ return willShowPageId; }
    }
    #endregion


    /// <summary>
    /// Stops the auto-page timer, calls DestroyStatic for subclasses, destroys the textures held
    /// here, then clears pagesArray and sets it to null, after which the page lookups in this class
    /// can no longer run.
    /// </summary>
    void OnDestroy()
    {
        StopCoroutine("SetUpAutoPaging");
        DestroyStatic();
        if (themePlane != null) {
            themePlane = null;
        }
        if (fastWidgetTexture != null) {
            Destroy(fastWidgetTexture);
            fastWidgetTexture = null;
        }
        if (themeTexture != null) {
            Destroy(themeTexture);
        }

        pageCount = 0;
        pagesArray.Clear();
        pagesArray = null;
        themeData = null;
    }

    /// <summary>
    /// Called from OnDestroy; empty here so subclasses can override it.
    /// </summary>
    public virtual void DestroyStatic() { 
    }

    /// <summary>
    /// Returns a page to the theme's origin with no rotation and unit scale; used to snap back
    /// after drags and when a page is created or played.
    /// </summary>
    private void ResetPageTranform(GameObject obj) {
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localEulerAngles = Vector3.zero;
        obj.transform.localScale = Vector3.one;
    }
}
