/*
 * Drives the pet-painting screen: it wires the tool, colour, fill, shadow, undo/redo and zoom
 * buttons to a ToolHelper built in Awake, and turns pinches and double taps into zoom changes each
 * frame. Each paint action is wrapped in ToolHelper startRecord/stopRecord so it becomes one undo
 * step. The startPaint flag lets several fills share one recording. After every recording,
 * updateUndo refreshes the undo and redo buttons. Zoom level lives in isZoomed, which coroutines
 * change after a short delay, and Update shows or hides the header, preview and eye controls to
 * match it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EditPetViewController : MonoBehaviour {
    private Button ButtonDone;

    //Layers
    public Image petRenderer;
    public Button undoButton;
    public Button redoButton;

    public Button zoomInButton;
    public Button zoomOutButton;
    public Button randomButton;
    public Button resetButton;
    public Button redoRandomButton;

    public GameObject TutorialArea;
    public Button HelpToggle;

    public Slider zoomSlider;
    public Transform petZoomAmount;

    private bool hidePreview = false;
    public bool freezeEyes = false;
    public GameObject eyeButtonHolder;
    public GameObject eyecloseR;
    public GameObject eyecloseL;

    // Zoom Handler
    private int clickCount = 0;
    public RectTransform CreatorPanel;
    public EditPetAllViewController editPetAll;

    //Easy UI
    public EditorContext GOEditorContext;
    public Button selectBucket;
    public Button selectPencil;
    public Button selectFill;
    public Button selectBrush;
    public Button selectDropper;
    public Button shadowButton;
    
    public List<GameObject> allLayerButtons;
    public List<GameObject> allColorButtons;
    public List<GameObject> allFillButtons;

    //ToolHelper
    public ToolHelper toolHelper;
    
    public GameObject SelectDrawLayer;
    public GameObject SelectFillLayer;

    public GameObject SelectColorPalette;
    public AudioClip sfxBucket;

    public bool isBucket = false;
    public bool isBrush = false;
    public bool isDropper = false;
    public bool startRecord = false; 
    public bool shadowOff = false;

    /// <summary>
    /// True while a compound paint opened by doStartPaint is in progress; single actions then skip
    /// their own startRecord/stopRecord so all their fills land in one undo step.
    /// </summary>
    bool startPaint = false;

    /// <summary>
    /// Set by turnOnIsZoom 0.2 seconds after a zoom starts, but reset to 0 at once by zoomOut, so
    /// checks made during that delay still see the previous level.
    /// </summary>
    public int isZoomed = 0; // 0 == no zoom, 1 = half zoom, 2 == full zoom
    public GameObject previewObject;
    public GameObject topHeader;

    public DragDraw dragDraw;
    public Text bodyText;
    public Animator anim; // to handle pet stuff
    public EditPetAllViewController Main;
    public GameObject colorButton;
    /// <summary>
    /// Filled in SetUpUI from the palette's child Images; RandomColorOnExistingPattern draws its
    /// random colours from this array.
    /// </summary>
    Image[] ColorList;

    /// <summary>
    /// The ToolHelper is created here rather than in Start because Unity runs Awake first, and
    /// SetUpEasyEdit in Start already writes to toolHelper.editorContext.
    /// </summary>
    void Awake() {

        //Instantiate ToolHelper
        toolHelper = new ToolHelper();
        toolHelper.editorContext = GOEditorContext;
        toolHelper.spriteRenderer = petRenderer;
    }

	// Use this for initialization
	void Start () {
        CacheUI();
        SetUpUI();
        // The preview only appears once Update sees a zoom level above 0.
        previewObject.SetActive(false);
    }

    void CacheUI () {
    }

    private void SetUpUI () {
        SetUpEasyEdit();
        //Easy UI
        ColorList = SelectColorPalette.GetComponentsInChildren<Image>();
    }

    void doUndoTool()
    {
        toolHelper.undo();
        // Undo and redo change the stack sizes, so the buttons' interactable state is refreshed
        // right after.
        updateUndo();
    }

    void doRedoTool()
    {
        toolHelper.redo();
        updateUndo();
    }

    void SetUpEasyEdit()
    {
        HelpToggle.onClick.AddListener(toggleHelp);
        TutorialArea.GetComponent<Button>().onClick.AddListener(toggleHelp);
        undoButton.onClick.AddListener(doUndoTool);
        redoButton.onClick.AddListener(doRedoTool);

        selectBucket.onClick.AddListener(toggleBucket);
        selectPencil.onClick.AddListener(togglePencil);
        selectFill.onClick.AddListener(toggleFill);
        selectBrush.onClick.AddListener(toggleBrush);
        selectDropper.onClick.AddListener(toggleDropper);
        shadowButton.onClick.AddListener(toggleShadow);
        zoomInButton.onClick.AddListener(zoomIn);
        zoomOutButton.onClick.AddListener(zoomOutHalf);
        eyeButtonHolder.GetComponentInChildren<Button>().onClick.AddListener(toggleEyes);
        resetButton.onClick.AddListener(ResetColor);
        randomButton.onClick.AddListener(RandomColor);
        redoRandomButton.onClick.AddListener(RedoRandomColor);

        // Each loop copies i into idx so that every listener keeps its own button index; a lambda
        // capturing i directly would see the value i has after the loop ends.
        for (int i = 0; i < allColorButtons.Count; i++) {
            int idx = i;
            allColorButtons[i].GetComponent<Button>().onClick.AddListener(() => {
                ChangeLayerColor(idx);
            });
        }
        for (int i = 0; i < allFillButtons.Count; i++) {
            int idx = i;
            allFillButtons[i].GetComponent<Button>().onClick.AddListener(() => {
                DoFillColor(idx);
            });
        }

        // The first colour button's colour becomes the starting colour, so allColorButtons must
        // hold at least one entry with an Image.
        toolHelper.editorContext.currentColor = (Color32)allColorButtons[0].GetComponent<Image>().color;
        toolHelper.editorContext.selectedColor = (Color32)allColorButtons[0].GetComponent<UnityEngine.UI.Image>().color;
        // Starts the screen with the fill panel open and the fill tool button disabled.
        toggleFill();

    }

    private void toggleHelp()
    {
        if (TutorialArea.activeSelf) TutorialArea.SetActive(false);
        else TutorialArea.SetActive(true);
    }

    /// <summary>
    /// Each tool toggle clears the other tool flags, disables only its own button to show it is
    /// selected, and hides the fill layer panel if it is open.
    /// </summary>
    private void togglePencil()
    {
        isBucket = false;
        isBrush = false;
        isDropper = false;
        selectBucket.interactable = true;
        selectPencil.interactable = false;
        selectFill.interactable = true;
        selectBrush.interactable = true;
        selectDropper.interactable = true;
        if (SelectFillLayer.activeSelf) SelectFillLayer.SetActive(false);
    }

    private void toggleBucket()
    {
        isBucket = true;
        isBrush = false;
        isDropper = false;
        selectBucket.interactable = false;
        selectPencil.interactable = true;
        selectFill.interactable = true;
        selectBrush.interactable = true;
        selectDropper.interactable = true;
        
        if (SelectFillLayer.activeSelf) SelectFillLayer.SetActive(false);
    }

    private void toggleBrush()
    {
        isBucket = false;
        isBrush = true;
        isDropper = false;
        selectBucket.interactable = true;
        selectPencil.interactable = true;
        selectFill.interactable = true;
        selectBrush.interactable = false;
        selectDropper.interactable = true;
        if (SelectFillLayer.activeSelf) SelectFillLayer.SetActive(false);
    }

    private void toggleDropper()
    {
        isBucket = false;
        isBrush = false;
        isDropper = true;
        selectBucket.interactable = true;
        selectPencil.interactable = true;
        selectFill.interactable = true;
        selectBrush.interactable = true;
        selectDropper.interactable = false;
        if (SelectFillLayer.activeSelf) SelectFillLayer.SetActive(false);
    }

    /// <summary>
    /// Opens the fill panel and disables only the fill button; the isBucket, isBrush and isDropper
    /// flags are left as they were.
    /// </summary>
    void toggleFill()
    {
        SelectFillLayer.SetActive(true);
        selectBucket.interactable = true;
        selectPencil.interactable = true;
        selectFill.interactable = false;
        selectBrush.interactable = true;
        selectDropper.interactable = true;
        
    }
    
    /// <summary>
    /// Flips the shadow state. The button colours and the visibility of its icon show which state
    /// is active. The shadow layer is repainted to match: in the off state it takes the current
    /// colour, in the on state a fixed dark colour. The work is recorded as its own undo step
    /// unless a compound paint is already open.
    /// </summary>
    private void toggleShadow()
    {
        if (!startPaint) {
            toolHelper.startRecord();
        }
        if (shadowOff == false) {
            shadowOff = true;
            shadowButton.transform.GetChild(0).GetComponent<Image>().color = new Color(111f / 255f, 116f / 255f, 115f / 255f);
            shadowButton.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(false);
            shadowButton.GetComponent<Outline>().effectColor = new Color(111f / 255f, 116f / 255f, 115f / 255f);
            // The renderer is reassigned to petRenderer because DoFillColor's pattern branch and
            // other callers also set it before filling.
            toolHelper.spriteRenderer = petRenderer;
            toolHelper.quickFill("ShadowOff", toolHelper.editorContext.currentColor);
        } else {
            shadowOff = false; 
            shadowButton.transform.GetChild(0).GetComponent<Image>().color = new Color(125f / 255f, 201f / 255f, 185f / 255f);
            shadowButton.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(true);
            shadowButton.GetComponent<Outline>().effectColor = new Color(22f / 255f, 152f / 255f, 134f / 255f);
            toolHelper.spriteRenderer = petRenderer;
            toolHelper.quickFill("ShadowOn", new Color(52f / 255f, 40f / 255f, 61f / 255f));
        }
        if (!startPaint) {
            toolHelper.stopRecord();
            updateUndo();
        }
    }

    /// <summary>
    /// Paints the body white and restores the shadow layer for the current shadow state, in one
    /// undo step unless a compound paint is open.
    /// </summary>
    public void ResetColor()
    {
        if (!startPaint) {
            toolHelper.startRecord();
        }
        toolHelper.quickFill("Body",new Color(1f,1f,1f));
        if (shadowOff == false) {
            toolHelper.quickFill("ShadowOn", new Color(52f/255f,40f/255f,61f/255f));
        } else {
            toolHelper.quickFill("ShadowOff", toolHelper.editorContext.currentColor);
        }
        if (!startPaint) {
            toolHelper.stopRecord();
            updateUndo();
        }
    }

    /// <summary>
    /// Keeps the current pattern and only recolours it, inside a single undo step.
    /// </summary>
    void RedoRandomColor()
    {
        doStartPaint();
        RandomColorOnExistingPattern();
        finishPaint();
    } 

    /// <summary>
    /// Picks zero to three random fills, then recolours what is visible, all as one undo step. The
    /// first fill runs about 80 percent of the time and a second about 50 percent. A third happens
    /// only inside the second, at 0.3, so about 15 percent overall. Random.Range with int arguments
    /// excludes the upper bound, so every index is a valid allFillButtons entry.
    /// </summary>
    public void RandomColor()
    {

        doStartPaint();

        if (Random.value <= 0.8f) {
            DoFillColor(Random.Range(0, allFillButtons.Count));
        }
        if (Random.value <= 0.5f) {
            DoFillColor(Random.Range(0, allFillButtons.Count));
            if (Random.value <= 0.3f) {
                DoFillColor(Random.Range(0, allFillButtons.Count));
            }
        }

        RandomColorOnExistingPattern();

        finishPaint();
    }

    /// <summary>
    /// Finds one sample pixel for each distinct visible colour in a fixed region of the sprite
    /// texture. It then smart-fills some of those pixels with palette colours, using each palette
    /// colour at most once.
    /// </summary>
    void RandomColorOnExistingPattern()
    {
        Texture2D tex = toolHelper.spriteRenderer.sprite.texture;
        List<Vector2> positions = new List<Vector2>();
        List<Color> texturecolors = new List<Color>();

        // The bounds cover x 2..257 and y 254..509, a 256 by 256 pixel window, since the upper
        // bounds are exclusive.
        int minX = 2;
        int minY = 254;
        int maxX = 258;
        int maxY = 510;

        //collect one position for each distinct visible color (alpha at least 0.5)
        for (int x = minX; x < maxX; x++)
        {
            for (int y = minY; y < maxY; y++)
            {
                if (tex.GetPixel(x, y).a >= 0.5f)
                {
                    Color texturecolor = tex.GetPixel(x, y);
                    // Colours are compared exactly, so two shades that differ by one step each
                    // count as a new region, and the first pixel found in scan order (column by
                    // column) stands in for it.
                    if (texturecolors.Contains(texturecolor) == false) {
                        texturecolors.Add(texturecolor);
                        positions.Add(new Vector2(x, y));
                    }
                }
            }
        }

        
        Debug.Log("total random colors " + positions.Count);
        //random how many times should the color at position will be repainted with the layerbutton color
        int rand = Random.Range(0, positions.Count - 1);
        List<Color> colors = new List<Color>();
        //convert image colors to normal colors
        for (int i = 0; i < ColorList.Length; i++) {
            colors.Add(ColorList[i].color);
        }
        // Each painted region removes its colour from the pool, so a palette of 2 colours stops
        // the loop after two regions even if more remain.
        for (int i = 0; i < positions.Count - rand; i++)
        {
            if (colors.Count == 0) break;
            int posX = Mathf.RoundToInt(positions[i].x);
            int posY = Mathf.RoundToInt(positions[i].y);
            //RANDOM from image colors now
            int ranPic = Random.Range(0, colors.Count);
            // The fill starts at the region's sample pixel; shadowOff is passed through so the
            // fill follows the current shadow state.
            toolHelper.smartFill(posX, posY, colors[ranPic], false, shadowOff, 0, 0, 0, 0);
            colors.RemoveAt(ranPic);
        }
    }

    /// <summary>
    /// Opens the compound paint bracket once; repeated calls before finishPaint do nothing, so
    /// nested helpers cannot start a second recording.
    /// </summary>
    void doStartPaint()
    {
        if (!startPaint) {
            startPaint = true;
            Debug.Log("START record paint");
            toolHelper.startRecord();
        }
    }

    /// <summary>
    /// Closes the bracket opened by doStartPaint and refreshes the undo buttons; without a prior
    /// doStartPaint it does nothing.
    /// </summary>
    void finishPaint()
    {
        if (startPaint) {
            startPaint = false;
            Debug.Log("STOP record paint");
            toolHelper.stopRecord();
            updateUndo();
        }
    }

    /// <summary>
    /// What the button does is chosen by its GameObject name. A button named Fill tints the body
    /// with the button's colour. A button named Pattern applies the pattern image. A button with
    /// any other name paints nothing but still records an undo step when called outside a compound
    /// paint.
    /// </summary>
    private void DoFillColor(int buttonNumber)
    {
        if (!startPaint) {
            Debug.Log("DoFillColor::didnt start paint, STARTRECORD");
            toolHelper.startRecord();
        }
        if (allFillButtons[buttonNumber].name == "Fill") {
                
            toolHelper.quickFill("Body",allFillButtons[buttonNumber].GetComponent<Image>().color);
            // With the shadow turned off, the body fill would cover the shadow layer too, so it is
            // repainted with the current colour to keep it matching.
            if(shadowOff == true)
            {
                toolHelper.quickFill("ShadowOff", toolHelper.editorContext.currentColor);
            }
        }
        else if(allFillButtons[buttonNumber].name == "Pattern")
        {
            toolHelper.spriteRenderer = petRenderer;
            // The pattern image is taken from the button's second child, so every Pattern button
            // must have at least two children.
            toolHelper.patternRenderer = allFillButtons[buttonNumber].transform.GetChild(1).GetComponent<Image>();
            toolHelper.patternFill(shadowOff);
        }
        
        if (!startPaint) {
            Debug.Log("DoFillColor::didnt start paint, STOPRECORD");
            toolHelper.stopRecord();
            updateUndo();
        }
    }

    public void SetBodyText(string Body)
    {
        bodyText.text = Body;
    }

    /// <summary>
    /// Remembers which colour button opened the palette, so changeSelectedColor knows which button
    /// to recolour. It grows the palette's y scale to 1 over 0.35 seconds and outlines only that
    /// button.
    /// </summary>
    public void openColorMenu(GameObject ColorButton)
    {
        Debug.Log("opencolormenu " + ColorButton);
        colorButton = ColorButton;
        Vector3 theScale = new Vector3(1f, 1f, 1f);
        iTween.ScaleTo(SelectColorPalette, iTween.Hash("y", theScale.y, "time", 0.35f, "easetype", iTween.EaseType.easeInOutCirc));
        for (int i = 0; i < allColorButtons.Count; i++)
        {
            allColorButtons[i].GetComponent<Outline>().enabled = false;
        }
        ColorButton.GetComponent<Outline>().enabled = true;
    }

    public void closeColorMenu()
    {
        Vector3 theScaleAgain = new Vector3(1f, 0.2f, 1f);
        // Shrinks the palette back to a y scale of 0.2 over the same 0.35 seconds used for
        // opening.
        iTween.ScaleTo(SelectColorPalette, theScaleAgain, 0.35f);
    }

    public void changeSelectedColor(Image color)
    {
        // The colour is applied only while the primary mouse button or touch is held. It writes to
        // colorButton, so openColorMenu must have run first.
        if (Input.GetMouseButton(0))
        {
            colorButton.GetComponent<Image>().color = color.color;
            toolHelper.editorContext.currentColor = color.color;
            toolHelper.editorContext.selectedColor = color.color;
        }
    }

    /// <summary>
    /// Sets both the current and the selected colour from the tapped button, and outlines only that
    /// button so one swatch is highlighted at a time.
    /// </summary>
    void ChangeLayerColor(int buttonNumber)
    {
        toolHelper.editorContext.currentColor = allColorButtons[buttonNumber].GetComponent<Image>().color;
        toolHelper.editorContext.selectedColor = allColorButtons[buttonNumber].GetComponent<Image>().color;

        for (int i = 0; i < allColorButtons.Count; i++)
        {
            if (i == buttonNumber)
            {
                allColorButtons[i].GetComponent<Outline>().enabled = true;
            }
            else
            {
                allColorButtons[i].GetComponent<Outline>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Enables undo and redo only when their stacks in the editor context hold entries; call it
    /// after any operation that records or replays.
    /// </summary>
    public void updateUndo()
    {
        Debug.Log("EditPetView:: finish undo, undos " + toolHelper.editorContext.undos.Count + ", redos " + toolHelper.editorContext.redos.Count);
        if (toolHelper.editorContext.undos.Count > 0)
        {
            Debug.Log("UPDATEUNDO:: true");
            undoButton.interactable = true;
        }
        else
        {
            Debug.Log("UPDATEUNDO:: false");
            undoButton.interactable = false;
        }

        if (toolHelper.editorContext.redos.Count > 0)
        {
            Debug.Log("UPDATR-REDO:: true");
            redoButton.interactable = true;
        }
        else
        {
            Debug.Log("UPDATE-REDO:: false");
            redoButton.interactable = false;
        }
    }


    /// <summary>
    /// Swaps the open and closed eye overlays, using the left one as the state, and jumps straight
    /// to the matching animation with a zero-length crossfade. freezeEyes is set in both branches
    /// and is only cleared by Update after zooming out.
    /// </summary>
    private void toggleEyes()
    {
        freezeEyes = true;
        if (!eyecloseL.activeSelf) { 
            eyecloseL.SetActive(true);
            eyecloseR.SetActive(true);
            anim.CrossFade("eyeclose", 0f);
        }
        else
        {
            eyecloseL.SetActive(false);
            eyecloseR.SetActive(false);
            anim.CrossFade("eyeopen", 0f);
        }
    }

    /// <summary>
    /// Does nothing when already unzoomed. Otherwise it drops isZoomed to 0 at once, clears the
    /// body label and hides the eye buttons. Animator playback is frozen 0.2 seconds later, after
    /// the idle crossfade starts.
    /// </summary>
    public void zoomOut()
    {
        if(isZoomed > 0)
        {
            hidePreview = false;
            string Animstate = "idle";
            anim.CrossFade("eyenormal", 0f);
            anim.CrossFade(Animstate, 0.15f);
            isZoomed = 0;
            SetBodyText("");
            eyeButtonHolder.SetActive(false);
            StartCoroutine(turnOffIsZoom(0.2f));
        }
    }

    /// <summary>
    /// Steps from full zoom back to half zoom by restoring the half-zoom preview placement. From
    /// any lower level it zooms out completely instead.
    /// </summary>
    void zoomOutHalf()
    {
        if (isZoomed == 2)
        {
            StartCoroutine(turnOnIsZoom(0.2f, 1));
            previewObject.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector3(-20f, -5f, 0f);
            previewObject.transform.GetChild(0).GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            anim.CrossFade("zoomhalf", 0.25f);
        } else
        {
            zoomOut();
        }
    }

    /// <summary>
    /// Only acts when unzoomed. It resumes the animator, which zoomOut froze, and plays the
    /// half-zoom animation; isZoomed becomes 1 after 0.2 seconds.
    /// </summary>
    void zoomIn()
    {
        if (isZoomed < 1)
        {
            
            anim.speed = 1;
            StartCoroutine(turnOnIsZoom(0.2f, 1));
            previewObject.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector3(-20f, -5f, 0f);
            previewObject.transform.GetChild(0).GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            anim.CrossFade("zoomhalf", 0.25f);
        }
    }

    /// <summary>
    /// Builds the animator state name from "zoom" plus the lowercased body label, and places the
    /// preview per part. An empty label gives "zoom", which is treated as a half zoom at level 1.
    /// Labels with a side, such as "left ear", are mapped to short state names like "zoomearl".
    /// Head, eyes, mouth, tail and body keep the built name, and any other label keeps its built
    /// name with the preview left where it was.
    /// </summary>
    void zoomInPart()
    {
        if (isZoomed < 2)
        {
            anim.speed = 1;
            int thisZoomLevel = 2;
            string thisAnim = "zoom" + bodyText.text.ToLower();
            //Override the fulls so that we don't need to code extra
            if (thisAnim == "zoom") // bc its the body (which shows no name)
            {
                previewObject.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector3(-20f, -5f, 0f);
                previewObject.transform.GetChild(0).GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
                thisAnim = "zoomhalf";
                thisZoomLevel = 1;
            } else if(thisAnim == "zoomhead")
            {
                previewObject.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector3(40, -50f, 0f);
                previewObject.transform.GetChild(0).GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.2f, 1.2f);
            }
            else if(thisAnim == "zoomeyes")
            {
                previewObject.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector3(40, -50f, 0f);
                previewObject.transform.GetChild(0).GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.2f, 1.2f);
            }
            else if(thisAnim == "zoommouth")
            {
                previewObject.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector3(40, -50f, 0f);
                previewObject.transform.GetChild(0).GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.2f, 1.2f);
            }
            else if(thisAnim == "zoomright ear")
            {
                previewObject.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector3(-40, -80f, 0f);
                previewObject.transform.GetChild(0).GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.2f, 1.2f);
                thisAnim = "zoomearr";
            }
            else if (thisAnim == "zoomleft ear")
            {
                previewObject.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector3(65, -80f, 0f);
                previewObject.transform.GetChild(0).GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.2f, 1.2f);
                thisAnim = "zoomearl";
            }
            else if (thisAnim == "zoomleft arm")
            {
                previewObject.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector3(10, 95f, 0f);
                previewObject.transform.GetChild(0).GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.2f, 1.2f);
                thisAnim = "zoomarml";
            }
            else if (thisAnim == "zoomright arm")
            {
                previewObject.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector3(-15, 95f, 0f);
                previewObject.transform.GetChild(0).GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.2f, 1.2f);
                thisAnim = "zoomarmr";
            }
            else if (thisAnim == "zoomleft leg")
            {
                previewObject.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector3(-30, 95f, 0f);
                previewObject.transform.GetChild(0).GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.2f, 1.2f);
                thisAnim = "zoomlegl";
            }
            else if (thisAnim == "zoomright leg")
            {
                previewObject.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector3(-90, 95f, 0f);
                previewObject.transform.GetChild(0).GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.2f, 1.2f);
                thisAnim = "zoomlegr";
            }
            else if (thisAnim == "zoomtail")
            {
                previewObject.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector3(-110, -40f, 0f);
                previewObject.transform.GetChild(0).GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.2f, 1.2f);
            }
            else if (thisAnim == "zoombody")
            {
                previewObject.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector3(-40, 40f, 0f);
                previewObject.transform.GetChild(0).GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.2f, 1.2f);
            }

            // Every branch but the empty label leaves thisZoomLevel at 2, so double tapping a
            // named part goes straight to full zoom.
            StartCoroutine(turnOnIsZoom(0.2f, thisZoomLevel));
            Debug.Log("zoomin trigger is " + thisAnim + "!");
            anim.CrossFade(thisAnim, 0.25f);
        }
    }

    IEnumerator turnOnIsZoom(float timer, int zoomLevel)
    {
        yield return new WaitForSeconds(timer);
        isZoomed = zoomLevel;
    }

    IEnumerator turnOffIsZoom(float timer)
    {
        yield return new WaitForSeconds(timer);
        // Freezing the animator leaves the idle pose in place after the zoom-out crossfade has had
        // 0.2 seconds to play.
        anim.speed = 0;
    }

    /// <summary>
    /// Resets the tap counter after the double-tap window; each tap starts its own countdown.
    /// </summary>
    IEnumerator TickDown(float timer)
    {
        yield return new WaitForSeconds(timer);
        clickCount = 0;
    }

    /// <summary>
    /// Resets the slider to 1 and copies it into the x and y scale; z keeps its previous value.
    /// </summary>
    public void resetZoomAmount()
    {
        zoomSlider.value = 1;
        Vector3 petZSlider = petZoomAmount.localScale;
        petZSlider.x = zoomSlider.value;
        petZSlider.y = zoomSlider.value;

        petZoomAmount.localScale = petZSlider;
    }

    public void ZoomSliderChanged()
    {
        // A press that moves the slider turns the drawing blocker's raycast target on, if it is
        // off.
        if (Input.GetMouseButton(0) == true && editPetAll.PetUIBlocker.raycastTarget == false)
        {
            editPetAll.PetUIBlocker.raycastTarget = true;
        }
        Vector3 petZSlider = petZoomAmount.localScale;
        petZSlider.x = zoomSlider.value;
        petZSlider.y = zoomSlider.value;

        petZoomAmount.localScale = petZSlider;
    }

	// Update is called once per frame
	void Update () {

        // Releasing the pointer while drawing is allowed turns the blocker's raycast target back
        // on.
        if (editPetAll.canDraw == true && editPetAll.PetUIBlocker.raycastTarget == false && Input.GetMouseButtonUp(0))
        {
            editPetAll.PetUIBlocker.raycastTarget = true;
        }

        // With two or more touches the gesture is treated as pinch or pan, and panning is paused
        // so the drag handler does not move the pet.
        if (editPetAll.canDraw == true && Input.touchCount >= 2)
        {
            dragDraw.dragObject.gameObject.GetComponent<DrawNothingRaycaster>().raycastTarget = true;
            if (dragDraw.panPause == false)
            {
                dragDraw.panPause = true;
            }
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // An angle above 150 degrees means the fingers move in roughly opposite directions,
            // which counts as a pinch. An angle under 50 means they move together, which counts as
            // a pan and unpauses panning.
            float angle = Vector2.Angle(touchZero.deltaPosition, touchOne.deltaPosition);
            if(angle > 150) { 
                float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                float currentMagnitude = (touchZero.position - touchOne.position).magnitude;

                // A positive value means the fingers moved closer. For example, a previous
                // distance of 300 and a current one of 250 give 50, so the slider drops by 0.5.
                float diffMagnitude = prevMagnitude - currentMagnitude;

                // Pinching in at the smallest slider value steps the preview zoom down, and
                // spreading at the largest (4) starts the half zoom. Only between those limits
                // does the slider scale the pet.
                if (zoomSlider.value <= 1 && diffMagnitude > 0 && isZoomed > 0) {
                    zoomOutHalf();
                } else if (zoomSlider.value >= 4 && diffMagnitude < 0 && isZoomed == 0) {
                    zoomIn();
                } else {
                    zoomSlider.value -= diffMagnitude * 0.01f;

                    Vector3 petZSlider = petZoomAmount.localScale;
                    petZSlider.x = zoomSlider.value;
                    petZSlider.y = zoomSlider.value;

                    petZoomAmount.localScale = petZSlider;
                }
            } else if(angle < 50 && dragDraw.panPause == true)
            {
                dragDraw.panPause = false;
            }
        } else if(Input.GetMouseButtonDown(0) && Input.touchCount < 2 && editPetAll.canDraw == true)
        {
            if (dragDraw.panPause == true)
            {
                dragDraw.panPause = false;
            }
            // A single-pointer press re-enables drawing by switching off the raycast target that
            // was blocking it during the two-finger gesture.
            dragDraw.dragObject.gameObject.GetComponent<DrawNothingRaycaster>().raycastTarget = false;
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(CreatorPanel, new Vector2(Input.mousePosition.x, Input.mousePosition.y), null, out localPoint);
            // Only taps whose local y in the creator panel is 450 or more count toward a double
            // tap. Any tap that does not reach a count of two still starts the 0.2-second reset.
            if (localPoint.y >= 450)
            {
                clickCount++;
            }
            // A second counted tap within 0.2 seconds reaches 2 before the first countdown clears
            // it, which triggers a zoom into the tapped part, or a full zoom-out when already
            // fully zoomed.
            if (clickCount != 2)
            {
                StartCoroutine(TickDown(0.2f));
            }
            else
            {
               if (isZoomed < 2)
                {
                    zoomInPart();
                } else
                {
                    zoomOut();
                }
                clickCount = 0;
            }
        }

        // Runs once per zoom-in because it hides the header, which its own condition requires to
        // be visible. The eye controls appear only for the EYES label or the empty label used for
        // the whole body.
        if(isZoomed > 0 && topHeader.activeSelf == true && editPetAll.canDraw == true)
        {
            topHeader.SetActive(false);
            if (!hidePreview) previewObject.SetActive(true);
            if(bodyText.text == "EYES" || bodyText.text == "")
            {
                eyeButtonHolder.SetActive(true);
                eyecloseL.SetActive(false);
                eyecloseR.SetActive(false);
            }
            zoomInButton.gameObject.SetActive(false);
            zoomOutButton.gameObject.SetActive(true);
        }

        // The reverse switch runs once after a zoom-out: it restores the header and zoom-in
        // button, hides the preview and eye controls, and unfreezes the eyes.
        if (isZoomed < 1 && topHeader.activeSelf == false)
        {
            previewObject.SetActive(false);
            zoomInButton.gameObject.SetActive(true);
            zoomOutButton.gameObject.SetActive(false);
            eyeButtonHolder.SetActive(false);
            freezeEyes = false;
            topHeader.SetActive(true);
        }

        // On pointer release, a paused pan only unpauses. Otherwise a pending stroke recording is
        // closed as one undo step, but only when no compound paint bracket is open.
        if (Input.GetMouseButtonUp(0) && editPetAll.canDraw == true)
        {
            if (dragDraw.panPause == true)
            {
                dragDraw.panPause = false;
            } else if (startRecord && !startPaint)
            { 
                startRecord = false;
                toolHelper.stopRecord();
                updateUndo();
            }
        }
    }
}
