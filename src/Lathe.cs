/*
 * Runs the lathe scene: UI callbacks write static state, Update turns keys and joystick into
 * direction vectors, and MoveTable turns the handles and slides the table parts within fixed
 * bounds. ChangingKnifeRequest (set by KnifeWidth) and ChangingSideRequest (set by OnSwitchSide)
 * force the table to retract until MoveTable clears them. The tutorial steps are chained: each
 * handler hides its help step and calls ShowTutorial, which shows the next step after a delay.
 * Leaving the scene goes through a save prompt, and theme changes go through OnMessageWindowClose,
 * with a rewarded ad in the demo build.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class Lathe : MonoBehaviour {
    /// <summary>
    /// Speed cap applied in Update while CuttingMovementSpeedOn is true; with a slider at 0.3 the
    /// effective speed drops to 0.03.
    /// </summary>
    private static float cuttingSpeedLimit = 0.03f;    
    /// <summary>
    /// Slider values are kept apart from the effective speeds below, which Update recomputes from
    /// them every frame.
    /// </summary>
    private static float sliderHorizontalValue = 0.3f;
    private static float speedHorizontalValue = 0.3f;
    private static float sliderVerticalValue = 0.3f;
    private static float speedVerticalValue = 0.3f;
    /// <summary>
    /// Backing field, written only through the MotorOn setter.
    /// </summary>
    private static bool motorOn;


    public CameraHelper cameraHelper;
    public Help helpWindow;
    public MessageWindow messageWindow;

    public UICheckbox chkStartStop;
    public UICheckbox chkSelectKnife;
    public UICheckbox chkSelectKnifeTypeTutorial;
    public UICheckbox chkSelectKnifeWidthTutorial;

    public UIButton btnSwitchSides;
    public UICheckbox chkHelp;
    public UIPopupList cmbLatheTheme;
    public UISlider sliderHorizontal;
    public UISlider sliderVertical;
    public UILabel lblHorizontal;
    public UILabel lblVertical;
    public UIButton joystick;
    public UICheckbox chkHorzHandle1;
    public UICheckbox chkHorzHandle2;
    public UICheckbox chkAutoMovement;
    public UILabel lblKnifePosition;
    
    // audio sources
    static Sounds sounds;

    /// <summary>
    /// Mirrors the last EnableGui call; OnStartStopChange changes the switch-side and help buttons
    /// only while it is true.
    /// </summary>
    bool guiEnabled = false;
    /// <summary>
    /// Set at the end of Start, so OnSelectedThemeChange ignores selection changes made before
    /// then, including the saved theme restored in Start.
    /// </summary>
    bool sceneLoaded = false;
    /// <summary>
    /// While either request flag is set, Update forces the table backward and MoveTable performs
    /// the request once the table top is behind its starting z.
    /// </summary>
    public static bool ChangingSideRequest = false;
    public static bool ChangingKnifeRequest = false;
    /// <summary>
    /// Captured in Start: the workpiece pivot, the table top's starting position and the knife's
    /// starting offset from the table top.
    /// </summary>
    private static Vector3 workpieceCenter;
    private static Vector3 tableTopCenter;
    private static Vector3 knifeOffset;
    private static Transform transformWorkpiece;
    private static Transform transformLatheHandle;
    private static Transform transformTableBottom;
    private static Transform transformTableMiddle;
    private static Transform transformTableTop;
    private static Transform transformKnife;
    private static Transform transformHorse;
    private static MeshRenderer rendererTableBottomHandle;
    private static MeshRenderer rendererTableMiddleHandle;
    private static MeshRenderer rendererTableTopHandle;
    /// <summary>
    /// Handle that horizontal input turns; its name also decides in MoveTable whether the bottom or
    /// the top table slides.
    /// </summary>
    private static MeshRenderer selectedHandle;
    /// <summary>
    /// Reset to zero at every Update and then set from the current input.
    /// </summary>
    public static Vector3 RotateDirectionHorz = Vector3.zero;
    public static Vector3 RotateDirectionVert = Vector3.zero;
    public static Vector3 MoveDirectionHorz = Vector3.zero;
    public static Vector3 MoveDirectionVert = Vector3.zero;

    public static bool MotorOn {
        get {
            return motorOn;
        }
        // The motor stays off unless the horse is grabbed and the handles are closed, whatever
        // value is requested.
        set {
            if (Horse.Grabbed == false || Handle.Closed == false) {
                motorOn = false;
            }
            else {
                motorOn = value;
            }

            // A sound plays on every assignment, even when the state does not change.
            if (motorOn) {
                sounds.LatheStart();
            } else {
                sounds.LatheStop();
            }
        }
    }

    public static bool CuttingMovementSpeedOn {
        get;
        set;
    }

    /// <summary>
    /// The handlers below share one pattern: while the tutorial is unfinished, the step is marked
    /// done only when helpWindow.Hide returns true for it, and then the next step is scheduled.
    /// </summary>
    void OnStartStopChange(bool state) {
        if (SaveStruct.Data.TutorialCompleted == false && Help.TutorialTurnLatheOnCompleted == false) {
            if (helpWindow.Hide(Help.TutorialType.TurnLatheOn)) {
                Help.TutorialTurnLatheOnCompleted = true;
                ShowTutorial();
            }
        }

        MotorOn = state;
        // Reads MotorOn back rather than using state, because the setter may have refused to start
        // the motor.
        if (MotorOn) {
            // Running the motor unchecks knife selection.
            chkSelectKnife.isChecked = false;
        }

        if (guiEnabled) {
            // Switching sides and opening help are blocked while the motor runs.
            btnSwitchSides.isEnabled = !MotorOn;
            chkHelp.GetComponent<UIButton>().isEnabled = !MotorOn;
        }
    }

    void OnSelectKnife(bool state) {
        if (state == false)
            return;
                            
        if (SaveStruct.Data.TutorialCompleted == false && Help.TutorialSelectKnifeCompleted == false) {
            if (helpWindow.Hide(Help.TutorialType.SelectKnife)) {
                Help.TutorialSelectKnifeCompleted = true;
                ShowTutorial();
            }
        }
    }

    void OnSelectKnifeType() {
        if (SaveStruct.Data.TutorialCompleted == false && Help.TutorialSelectKnifeTypeCompleted == false) {
            if (helpWindow.Hide(Help.TutorialType.SelectKnifeType)) {
                Help.TutorialSelectKnifeTypeCompleted = true;
                ShowTutorial();
            }
        }
    }

    void OnSelectKnifeWidth() {
        if (SaveStruct.Data.TutorialCompleted == false && Help.TutorialSelectKnifeWidthCompleted == false) {
            if (helpWindow.Hide(Help.TutorialType.SelectKnifeWidth)) {
                Help.TutorialSelectKnifeWidthCompleted = true;
                ShowTutorial();
            }
        }
    }

    void OnSwitchSide() {
        // The GUI stays disabled while Update drives the table back and MoveTable switches the
        // workpiece side.
        EnableGui(false);
        ChangingSideRequest = true;
    }

    void OnBack() {
       if (SaveStruct.Data.TutorialCompleted == false && Help.TutorialBackToProductsCompleted == false) {
            if (helpWindow.Hide(Help.TutorialType.BackToProducts)) {
                Help.TutorialBackToProductsCompleted = true;
            }
        }

        // The start/stop checkbox is unchecked first; the answer to the prompt comes back through
        // OnMessageWindowClose with the tag "save".
        chkStartStop.isChecked = false;
        messageWindow.Show("Save workpiece", "Do you want to save the workpiece?", MessageWindow.Type.YesNoCancel, "save", false);
    }

    void OnHorizontalSliderChange(float value) {
        Lathe.sliderHorizontalValue = value;
        // Shown with two decimals, so 0.3 appears as "0.30".
        lblHorizontal.text = value.ToString("0.00");
    }

    void OnVerticalSliderChange(float value) {
        Lathe.sliderVerticalValue = value;
        lblVertical.text = value.ToString("0.00");
    }

    void OnHorzHandleChange(bool state) {
        // The state argument is ignored; the first checkbox is read directly, so callbacks from
        // either checkbox give the same result.
        if (chkHorzHandle1.isChecked)
            selectedHandle = rendererTableBottomHandle;
        else
            selectedHandle = rendererTableTopHandle;
    }
    
    void OnAutoMovement(bool state) {
        Joystick.StackKeyOnPress = state;
    }

    // MessageWindow callback function
    public void OnMessageWindowClose(MessageWindow.Response response) {
        // Yes saves and then leaves, No leaves without saving, and Cancel stays in the scene.
        if (response.Tag.ToString() == "save") {	// is it "save workpiece" tag?
            // yes or no buttons have been clicked?
            if (response.Button == MessageWindow.Button.Yes) {	// yes?
                // save workpiece
                Workpiece workpiece = transform.Find("Workpiece").GetComponent<Workpiece>();
                workpiece.Save(true);
            }

            if (response.Button == MessageWindow.Button.Cancel) // cancel?
                return;

            SceneManager.LoadScene("SelectLevelScene");
        }
        else if (response.Tag.ToString() == "changeTheme") {
            // Only Yes is handled for a theme change.
            if (response.Button == MessageWindow.Button.Yes) {
                // Applying a theme logs an analytics event, hides the message, saves the choice,
                // retextures the lathe and re-enables the combo box.
                System.Action showTheme = () => {
                    Analytics.CustomEvent("Theme", new Dictionary<string, object>{
                        { "Unlocked", cmbLatheTheme.selection }
                    });
                    messageWindow.Hide();
                    SaveStruct.Data.LatheTheme = cmbLatheTheme.selection;
                    SaveStruct.Save(false);
                    ApplyTheme();
                    cmbLatheTheme.enabled = true;
                };                    
                
                // Outside the demo, the theme applies after one second without any ad.
                if (Version.IsDemo == false) {                    
                    StartCoroutine(Delay.Make(1f, showTheme));
                    return;
                }

                if (Internet.IsConnected() == false) {
                    messageWindow.Show("Error", "Check internet connection!", MessageWindow.Type.Ok, false);
                    return;
                }

                messageWindow.Show("Video", "It can take up to 1 minute. Please wait...", MessageWindow.Type.Message, false);
                // The combo box stays disabled until the ad result arrives, so the selection
                // cannot change mid-video.
                cmbLatheTheme.enabled = false;

                // show rewarded ad
                Singleton<AdManager>.Instance.ShowRewardedAd((AdManager.Result result) => {
                    // Any result other than Skipped goes on to apply the theme.
                    if (result == AdManager.Result.Skipped) {
                        messageWindow.Show("Error", "You need to watch ads to the end in order to retrieve reward!", MessageWindow.Type.Ok, false);
                        cmbLatheTheme.enabled = true;
                        return;
                    }

                    StartCoroutine(Delay.Make(1f, showTheme));
                });
            }
        }
    }

    void EnableGui(bool enable) {
        // The knife-selection checkbox is unchecked whether the GUI is enabled or disabled.
        chkSelectKnife.isChecked = false;
        chkStartStop.GetComponent<UIButton>().isEnabled = enable;
        chkSelectKnife.GetComponent<UIButton>().isEnabled = enable;
        btnSwitchSides.isEnabled = enable;
        // Sliders are switched through their enabled flag; the other controls go through their
        // button's isEnabled.
        sliderHorizontal.enabled = enable;
        sliderVertical.enabled = enable;
        joystick.GetComponent<UIButton>().isEnabled = enable;
        chkHorzHandle1.GetComponent<UIButton>().isEnabled = enable;
        chkHorzHandle2.GetComponent<UIButton>().isEnabled = enable;

        guiEnabled = enable;
    }

    void NotifyEnableGui() {
        // Enabling needs the same two conditions that the MotorOn setter needs to start the motor.
        if (Handle.Closed == false || Horse.Grabbed == false)
            return;

        EnableGui(true);
        ShowTutorial();
    }

    void OnSelectedThemeChange(string item) {
        if (sceneLoaded == false)
            return;

        // In the full build the dialog is skipped by passing a synthetic Yes response with the
        // "changeTheme" tag.
        if (Version.IsDemo == false) {
            OnMessageWindowClose(new MessageWindow.Response(MessageWindow.Button.Yes, "changeTheme"));
            return;
        }

        messageWindow.Show("Change theme", "Would you like to watch rewarded video to change theme?", MessageWindow.Type.YesNoCancel, "changeTheme", true);
    }

    void OnKnifePositionUnitChange() {
        // Flips between inch and millimetre display; Update reads the flag each frame when it
        // formats the knife position.
        SaveStruct.Data.LatheKnifePositionShowInch = !SaveStruct.Data.LatheKnifePositionShowInch;
    }
    
    void ShowTutorial() {
        if (SaveStruct.Data.TutorialCompleted)
            return;

        // After two seconds, the first unfinished step is shown, in this order: TurnLatheOn,
        // SelectKnife, SelectKnifeType, SelectKnifeWidth, UseJoystick, BackToProducts.
        StartCoroutine(Delay.Make(2f, () => {
            if (Help.TutorialTurnLatheOnCompleted == false) {
                helpWindow.Show(Help.TutorialType.TurnLatheOn);
            }
            else if (Help.TutorialSelectKnifeCompleted == false) {
                StartCoroutine(cameraHelper.Move(5f, 2, () => {
                    if (Help.TutorialTurnLatheOnCompleted)
                        helpWindow.Show(Help.TutorialType.SelectKnife);
                }));
            }
            else if (Help.TutorialSelectKnifeTypeCompleted == false) {
                // Each branch also checks that the previous step is done before showing its own
                // step.
                if (Help.TutorialSelectKnifeCompleted) {
                    chkSelectKnife.isChecked = true;
                    helpWindow.Show(Help.TutorialType.SelectKnifeType);
                }
            }
            else if (Help.TutorialSelectKnifeWidthCompleted == false) {
                if (Help.TutorialSelectKnifeTypeCompleted) {
                    chkSelectKnife.isChecked = true;
                    helpWindow.Show(Help.TutorialType.SelectKnifeWidth);
                }
            }
            else if (Help.TutorialUseJoystickCompleted == false) {
                if (Help.TutorialSelectKnifeWidthCompleted) {
                    // The joystick step starts the motor itself before showing its help.
                    OnStartStopChange(true);
                    helpWindow.Show(Help.TutorialType.UseJoystick);
                }
            }
            else if (Help.TutorialBackToProductsCompleted == false) {
                if (Help.TutorialUseJoystickCompleted)
                    helpWindow.Show(Help.TutorialType.BackToProducts);
            }
        }));
    }

    void ApplyTheme() {
        Renderer latheRenderer = transform.Find("Lathe").GetComponent<Renderer>();
        // Textures come from Resources under the saved theme name: General goes to material slot
        // 2, Handle to slot 0 and Panel to slot 1.
        Texture2D texture = (Texture2D)Resources.Load(string.Format("Models/Lathe/Themes/{0}/General", SaveStruct.Data.LatheTheme));
        // sharedMaterials changes the shared materials themselves, so every renderer that uses
        // them shows the new texture.
        latheRenderer.sharedMaterials[2].mainTexture = texture;
        texture = (Texture2D)Resources.Load(string.Format("Models/Lathe/Themes/{0}/Handle", SaveStruct.Data.LatheTheme));
        latheRenderer.sharedMaterials[0].mainTexture = texture;
        texture = (Texture2D)Resources.Load(string.Format("Models/Lathe/Themes/{0}/Panel", SaveStruct.Data.LatheTheme));
        latheRenderer.sharedMaterials[1].mainTexture = texture;
    }

    void Awake() {
        PlatformSpecific.Execute();
        // Controls start disabled; NotifyEnableGui enables them once the handles are closed and
        // the horse is grabbed.
        EnableGui(false);

        // get audio sources for sound effect
        sounds = FindObjectOfType<Sounds>();
    }

    void Start() {
        cmbLatheTheme.items.AddRange(new string[] { "Default", "Rusty", "Toxic", "MobyDick", "Ice", "Lava", "Sky", "Wrinkles" });

        // A saved theme is restored only when one has been stored.
        if (string.IsNullOrEmpty(SaveStruct.Data.LatheTheme) == false)
            cmbLatheTheme.selection = SaveStruct.Data.LatheTheme;

        // The cylinder's bounds centre is the pivot for spinning the workpiece and the lathe
        // handle.
        workpieceCenter = transform.Find("Workpiece").Find("Cylinder").GetComponent<Renderer>().bounds.center;
        transformWorkpiece = transform.Find("Workpiece");
        transformLatheHandle = transform.Find("LatheHandleParent");
        transformTableBottom = Helper.FindTransform(transform, "LatheTableBottom");
        transformTableMiddle = Helper.FindTransform(transform, "LatheTableMiddle");
        transformTableTop = Helper.FindTransform(transform, "LatheTableTop");
        transformKnife = Helper.FindTransform(transform, "Knives");
        transformHorse = Helper.FindTransform(transform, "LatheHorse");
        tableTopCenter = transformTableTop.position;
        // Offset between the knife and the table top at start; MoveTable measures how far the
        // knife has shifted away from it.
        knifeOffset = transformKnife.position - transformTableTop.position;
        rendererTableBottomHandle = Helper.FindTransform(transform, "LatheTableBottomHandle").GetComponent<MeshRenderer>();
        rendererTableMiddleHandle = Helper.FindTransform(transform, "LatheTableMiddleHandle").GetComponent<MeshRenderer>();
        rendererTableTopHandle = Helper.FindTransform(transform, "LatheTableTopHandle").GetComponent<MeshRenderer>();
        // Knife selection starts checked.
        chkSelectKnife.isChecked = true;
        ApplyTheme();
        sceneLoaded = true;
    }
    
    void Update() {
        // GetKeyDown is true only on the frame Escape goes down, so OnBack runs once per press.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            OnBack();
            return;
        }

        // set speed limit for horizontal and vertical movement if cutting movement is in progress
        if (CuttingMovementSpeedOn && Lathe.sliderHorizontalValue > cuttingSpeedLimit)
            Lathe.speedHorizontalValue = cuttingSpeedLimit;	// set speed limit
        else
            Lathe.speedHorizontalValue = Lathe.sliderHorizontalValue;

        if (CuttingMovementSpeedOn && Lathe.sliderVerticalValue > cuttingSpeedLimit)
            Lathe.speedVerticalValue = cuttingSpeedLimit;	// set speed limit
        else
            Lathe.speedVerticalValue = Lathe.sliderVerticalValue;

        // rotate workpiece and lathe handle
        if (MotorOn) {
            // 3600 degrees per second is ten revolutions per second about the world left axis.
            transformWorkpiece.RotateAround(workpieceCenter, Vector3.left, 3600 * Time.deltaTime);
            transformLatheHandle.RotateAround(workpieceCenter, Vector3.left, 3600 * Time.deltaTime);
        }

        // check if start / stop buttons is clicked
        if (Input.GetMouseButtonDown(0) && MessageWindow.IsShown == false) {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit)) {
                switch (hit.collider.name) {
                    case "SwitchOff": chkStartStop.isChecked = false; return;
                    case "SwitchOn": chkStartStop.isChecked = true; return;
                    default: return;
                }
            }
        }

        RotateDirectionHorz = Vector3.zero;
        RotateDirectionVert = Vector3.zero;
        MoveDirectionHorz = Vector3.zero;
        MoveDirectionVert = Vector3.zero;

        // move table up or down
        if (Input.GetKey(KeyCode.UpArrow) || (Joystick.KeyCode & Enum.Direction.Up) == Enum.Direction.Up) {
            RotateDirectionVert = Vector3.back;
            MoveDirectionVert = Vector3.forward;
        }
        // Checked after Up, so Down wins when both are active; a pending knife or side change
        // always drives the table backward.
        if (Input.GetKey(KeyCode.DownArrow) || (Joystick.KeyCode & Enum.Direction.Down) == Enum.Direction.Down || Lathe.ChangingKnifeRequest || Lathe.ChangingSideRequest) {
            RotateDirectionVert = Vector3.forward;
            MoveDirectionVert = Vector3.back;            
        }

        // move table left or right
        if (Input.GetKey(KeyCode.LeftArrow) || (Joystick.KeyCode & Enum.Direction.Left) == Enum.Direction.Left) {
            // The bottom handle turns about the forward axis and other handles about the right
            // axis; Right is checked last, so it wins over Left.
            RotateDirectionHorz = (selectedHandle.name != "LatheTableBottomHandle") ? Vector3.right : Vector3.forward;
            MoveDirectionHorz = Vector3.left;
        }
        if (Input.GetKey(KeyCode.RightArrow) || (Joystick.KeyCode & Enum.Direction.Right) == Enum.Direction.Right) {
            RotateDirectionHorz =(selectedHandle.name != "LatheTableBottomHandle") ? Vector3.left : Vector3.back;
            MoveDirectionHorz = Vector3.right;
        }

        MoveTable();        
        
        // refresh knife position
        Workpiece workpiece = transform.Find("Workpiece").GetComponent<Workpiece>();
        // Length is the knife's x distance from the workpiece's left edge times 1000/6, so 0.6
        // units reads 100; width is the negated z offset from the centre times 332, so -0.1 reads
        // 33.2.
        float knifePosLength = (transformKnife.position.x - workpiece.GetBounds().min.x) * 1000f / 6f;
        float knifePosWidth = -(transformKnife.position.z - workpiece.GetBounds().center.z) * 332f;
        
        if (SaveStruct.Data.LatheKnifePositionShowInch) {
            // Millimetres are converted to inches by dividing by 25.4, so 100 becomes about 3.94.
            knifePosLength = knifePosLength / 25.4f;
            knifePosWidth = knifePosWidth / 25.4f;
        }

        // "#.00" drops a leading zero, so 0.5 is shown as ".50" and zero as ".00".
        lblKnifePosition.text = string.Format("L: {0:#.00} {2}\nW: {1:#.00} {2}", knifePosLength, knifePosWidth, SaveStruct.Data.LatheKnifePositionShowInch ? "IN" : "MM");
    }

    void MoveTable() {
        // move lathe sounds on / off
        if (MoveDirectionHorz != Vector3.zero || MoveDirectionVert != Vector3.zero) {
            Sounds.LatheHydraulicStart();
            if (SaveStruct.Data.TutorialCompleted == false && Help.TutorialUseJoystickCompleted == false) {
                if (helpWindow.Hide(Help.TutorialType.UseJoystick)) {
                    Help.TutorialUseJoystickCompleted = true;
                }
            }

            // Movement while parings are visible, that is while cutting, schedules the next
            // tutorial step.
            if (Parings.Visible) {
                ShowTutorial();
            }
        }
        else
            Sounds.LatheHydraulicStop();

        // operate with table length and width along x and z axis
        selectedHandle.transform.RotateAround(selectedHandle.bounds.center, RotateDirectionHorz, 3600 * Time.deltaTime * speedHorizontalValue);
        // The middle handle turns at full rate while a knife change is pending, whatever the
        // vertical slider says.
        rendererTableMiddleHandle.transform.RotateAround(rendererTableMiddleHandle.bounds.center, RotateDirectionVert, 3600 * Time.deltaTime * (ChangingKnifeRequest ? 1 : speedVerticalValue));
        
        // Once the table top is behind its starting z, a pending knife change is completed first;
        // a pending side switch is handled on a later frame. The return skips table movement for
        // that frame.
        if (transformTableTop.position.z < tableTopCenter.z) {
            if (ChangingKnifeRequest) {
                ChangingKnifeRequest = false;
                return;
            }
            else if (ChangingSideRequest) {
                Handle.OpenAll();
                transformWorkpiece.GetComponent<Workpiece>().SwitchSide();
                ChangingSideRequest = false;
                return;
            }
        }
        
        // Per-frame step: at speed 0.3 and 60 fps, a move covers 0.005 units.
        Vector3 distHorz = MoveDirectionHorz * Time.deltaTime * speedHorizontalValue;
        Vector3 distVert = MoveDirectionVert * Time.deltaTime * speedVerticalValue;
        Vector3 diff = transformKnife.position - transformTableTop.position;
        Vector3 displacement = diff - knifeOffset;

        // Offset the knife would have from its start after this frame's step.
        Vector3 newDisplacement = (diff + distHorz + distVert) - knifeOffset;

        // A move is allowed if the new offset on that axis stays under 0.02 or grows; with an old
        // offset of 0.05, a new 0.06 or 0.01 passes but 0.04 is refused.
        bool validateRectangleX = System.Math.Abs(newDisplacement.x) < 0.02f || System.Math.Abs(newDisplacement.x) > System.Math.Abs(displacement.x);	// knife > right?
        bool validateRectangleZ = System.Math.Abs(newDisplacement.z) < 0.02f || System.Math.Abs(newDisplacement.z) > System.Math.Abs(displacement.z);	// knife > top?

        Vector3 newPosition = transformTableTop.position + distHorz;
        // outsideWidth is true when the table top would leave the band from -2.85 to 2.75
        // relative to the tailstock. In that case the horizontal moves below are refused.
        bool outsideWidth = transformHorse.position.x - newPosition.x < -2.85f || transformHorse.position.x - newPosition.x > 2.75f;

        // The bottom table moves within its limits against the lathe and the horse; the top table
        // moves within ±0.75 of the middle table. Handles with other names move nothing
        // horizontally.
        switch (selectedHandle.name) {
            case "LatheTableBottomHandle":
                newPosition = transformTableBottom.position + distHorz;
                if (transform.position.x - newPosition.x < 2.6f) {
                    if (transformHorse.position.x - newPosition.x > -2.77f && outsideWidth == false && validateRectangleX)
                        transformTableBottom.position = newPosition;
                }
                break;

            case "LatheTableTopHandle":
                newPosition = transformTableTop.position + distHorz;
                if (transformTableMiddle.position.x - newPosition.x < 0.75f) {
                    if (transformTableMiddle.position.x - newPosition.x > -0.75f && outsideWidth == false && validateRectangleX)
                        transformTableTop.position = newPosition;
                }
                break;
        }

        // The middle table moves in z only while its offset from the bottom table stays between
        // -0.72 and 0.07.
        newPosition = transformTableMiddle.position + distVert;
        if (transformTableBottom.position.z - newPosition.z < 0.07f) {
            if (transformTableBottom.position.z - newPosition.z > -0.72f && validateRectangleZ)
                transformTableMiddle.position = newPosition;
        }
    }    
}
