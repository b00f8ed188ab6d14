/*
 * Builds the lathe and loading scenes as GameObject trees and returns each root. BuildLathe
 * creates everything under an inactive root, in this order: the machine and its Lathe, the
 * workpiece, chuck, tailstock, tool table, switches, sounds, parings and camera, then the UI under
 * the camera. It then copies references to controls into the Lathe and the Help, and activates the
 * root only after that, so components start with their fields already filled. Each helper at the
 * end makes one object with a fixed component setup. Player registers the two builders with
 * SceneManager.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scenes in code, as Unity would load them from scene files: every object under
/// an inactive root that is activated at the end. The lathe's axis runs along x at height 1; the
/// tailstock starts on +x, the knives sit on the -z side, the camera looks at it all from -z.
/// </summary>
public static class Scenes
{
    public static GameObject BuildLathe()
    {
        var root = new GameObject("LatheScene");
        // Kept inactive until the end of the method, so that no component in the tree becomes
        // active while the fields below are still being assigned.
        root.SetActive(false);

        // The Lathe is made first, so that its Start runs before the checkboxes send their states.
        GameObject machine = Make("LatheMachine", root, Vector3.zero);
        Lathe lathe = machine.AddComponent<Lathe>();

        // The machine body is given a zero size, so Solid gives it a renderer but no mesh; its
        // three materials replace the single one Solid set.
        Solid("Lathe", machine, new Vector3(0, 0.5f, 0.5f), Vector3.zero).sharedMaterials = new[] { Material("Handle"), Material("Panel"), Material("General") };

        // The workpiece: 6 pieces of radius 0.3 and length 0.3, their colliders apart under WorkpieceCollider.
        GameObject workpieceObject = Make("Workpiece", machine, new Vector3(0, 1, 0));
        // Sits at the same local position as Workpiece, so each PieceCollider i, placed at the
        // same offset as Piece i, lands on the same world point even though the two trees are
        // separate.
        GameObject colliders = Make("WorkpieceCollider", machine, new Vector3(0, 1, 0));
        Workpiece workpiece = workpieceObject.AddComponent<Workpiece>();
        workpiece.IsOnMachine = true;
        workpiece.colliderWorkpiece = colliders.transform;
        // A -90 degree turn about z carries the box's local y axis onto +x, so the y sizes below
        // become lengths along the lathe axis: (0.6, 1.8, 0.6) gives a bar 1.8 long and 0.6
        // across, which is radius 0.3.
        Quaternion alongX = Quaternion.Euler(0, 0, -90);
        Renderer cylinder = Solid("Cylinder", workpieceObject, Vector3.zero, new Vector3(0.6f, 1.8f, 0.6f));
        cylinder.transform.localRotation = alongX;
        cylinder.gameObject.AddComponent<MeshCollider>().sharedMesh = cylinder.GetComponent<MeshFilter>().sharedMesh;
        for (int i = 0; i < 6; i++)
        {
            // Centres run 0.75, 0.45, 0.15, -0.15, -0.45, -0.75, each piece 0.3 long, so together
            // they cover x from -0.9 to 0.9, exactly the span of the Cylinder; piece 0 is at the
            // +x end, nearest the tailstock.
            var position = new Vector3(0.75f - 0.3f * i, 0, 0);
            Renderer piece = Solid("Piece" + i, workpieceObject, position, new Vector3(0.6f, 0.3f, 0.6f));
            piece.transform.localRotation = alongX;
            piece.sharedMaterials = new[] { Material("Milled"), Material("Default") };
            GameObject pieceCollider = Make("PieceCollider" + i, colliders, position);
            pieceCollider.transform.localRotation = alongX;
            WorkpieceSegment segment = piece.gameObject.AddComponent<WorkpieceSegment>();
            segment.PieceId = i;
            segment.meshCollider = pieceCollider.AddComponent<MeshCollider>();
            pieceCollider.AddComponent<WorkpieceSegmentCollider>().WorkpieceSegment = segment;
        }

        // The chuck: three jaws that close on the workpiece's -x end.
        GameObject chuck = Solid("LatheHandleParent", machine, new Vector3(-1.1f, 1, 0), new Vector3(0.3f, 1.2f, 1.2f)).gameObject;
        for (int k = 0; k < 3; k++)
        {
            // The jaws stand 120 degrees apart starting at 90: k = 0 gives y 0 and z 0.6, k = 1
            // (210 degrees) gives y -0.52 and z -0.3, k = 2 (330 degrees) gives y 0.52 and z -0.3.
            // That is a radius of 0.6, the rim of the chuck's 1.2 box, at world x -0.8, just
            // inside the workpiece's -x end at -0.9.
            double angle = (90 + 120 * k) * System.Math.PI / 180;
            var position = new Vector3(0.3f, 0.6f * (float)System.Math.Cos(angle), 0.6f * (float)System.Math.Sin(angle));
            GameObject jaw = Solid("LatheHandle" + (k + 1), chuck, position, Vector3.one * 0.1f).gameObject;
            jaw.AddComponent<MeshCollider>().sharedMesh = jaw.GetComponent<MeshFilter>().sharedMesh;
            jaw.AddComponent<Rigidbody>().isKinematic = true;
            Handle handle = jaw.AddComponent<Handle>();
            // Each jaw's Handle gets the machine object and the name NotifyEnableGui, the same
            // pair the tailstock gets below.
            handle.eventReceiver = machine;
            handle.functionName = "NotifyEnableGui";
        }

        // The tailstock, which moves toward the workpiece until it touches it.
        GameObject horseObject = Solid("LatheHorse", machine, new Vector3(2.4f, 1, 0), Vector3.one * 0.4f).gameObject;
        horseObject.AddComponent<Rigidbody>();
        horseObject.AddComponent<SphereCollider>().radius = 0.2f;
        Solid("LatheHorseHandle", horseObject, new Vector3(0.5f, 0, 0), new Vector3(0.1f, 0.3f, 0.3f));
        Horse horse = horseObject.AddComponent<Horse>();
        horse.eventReceiver = machine;
        horse.functionName = "NotifyEnableGui";

        // The tool table: bottom (x, handle 1), middle (z), top (x, handle 2), then the knives.
        GameObject bottom = Make("LatheTableBottom", machine, new Vector3(0.3f, 0.3f, -0.7f));
        Solid("LatheTableBottomHandle", bottom, new Vector3(-0.9f, 0, -0.2f), new Vector3(0.1f, 0.2f, 0.2f));
        GameObject middle = Make("LatheTableMiddle", bottom, new Vector3(0, 0.1f, 0));
        Solid("LatheTableMiddleHandle", middle, new Vector3(0, 0, -0.4f), new Vector3(0.2f, 0.2f, 0.1f));
        GameObject top = Make("LatheTableTop", middle, new Vector3(0, 0.1f, 0));
        Solid("LatheTableTopHandle", top, new Vector3(-0.4f, 0, -0.2f), new Vector3(0.1f, 0.2f, 0.2f));
        GameObject knives = Make("Knives", top, new Vector3(0, 0.5f, 0));
        var knifeObjects = new GameObject[3];
        // Index t names the same knife everywhere: tip width t sizes Knife t and its DoCut box,
        // and KnifeType t below gets knifeObjects[t].
        float[] tipWidths = { 0.2f, 0.12f, 0.28f };
        for (int t = 0; t < 3; t++)
        {
            GameObject holder = Make("KnifeHolder" + t, knives, Vector3.zero);
            knifeObjects[t] = Solid("Knife" + t, holder, Vector3.zero, new Vector3(tipWidths[t], 0.1f, 0.2f)).gameObject;
            knifeObjects[t].SetActive(false);
            // The DoCut child is offset 0.1 toward +z, the workpiece's side, and gets its own box
            // collider of the knife's size and a Rigidbody.
            GameObject tip = Make("DoCut", knifeObjects[t], new Vector3(0, 0, 0.1f));
            tip.AddComponent<MeshCollider>().sharedMesh = Box(new Vector3(tipWidths[t], 0.1f, 0.2f));
            tip.AddComponent<Rigidbody>();
        }

        Make("SwitchOn", machine, new Vector3(-2.5f, 1.8f, 0)).AddComponent<MeshCollider>().sharedMesh = Box(new Vector3(0.3f, 0.3f, 0.1f));
        Make("SwitchOff", machine, new Vector3(-2.5f, 1.3f, 0)).AddComponent<MeshCollider>().sharedMesh = Box(new Vector3(0.3f, 0.3f, 0.1f));

        GameObject soundsObject = Make("Sounds", root, Vector3.zero);
        Sounds sounds = soundsObject.AddComponent<Sounds>();
        sounds.latheStart = soundsObject.AddComponent<AudioSource>();
        sounds.latheStop = soundsObject.AddComponent<AudioSource>();
        sounds.latheHydraulic = soundsObject.AddComponent<AudioSource>();
        GameObject parings = Make("Parings", root, new Vector3(0.3f, 1, -0.3f));
        parings.AddComponent<ParticleSystem>();
        parings.AddComponent<Parings>();

        GameObject cameraObject = Make("MainCamera", root, new Vector3(0, 1, -10));
        // An orthographic size of 3 is a half-height of 3 units. Around the camera's y of 1 that
        // spans -2 to 4, which holds the UI rows at local y 2.5 and -2.5 (world 3.5 and -1.5).
        cameraObject.AddComponent<Camera>().orthographicSize = 3;
        cameraObject.AddComponent<FPSDisplay>();
        CameraHelper cameraHelper = cameraObject.AddComponent<CameraHelper>();
        GameObject views = Make("CameraPositions", root, Vector3.zero);
        cameraHelper.positions = new[] {
            Make("CameraPosition0", views, new Vector3(0, 1, -10)).transform,
            Make("CameraPosition1", views, new Vector3(-1, 1.2f, -10)).transform,
            Make("CameraPosition2", views, new Vector3(0.5f, 1.2f, -10)).transform };

        // The UI rides on the camera, above and below the machine on screen.
        GameObject ui = Make("UI Root", cameraObject, new Vector3(0, 0, 1));
        UIButton btnBack = Button("btnBack", ui, new Vector3(-5, 2.5f, 0), machine, "OnBack");
        // chkHelp is given no receiver; the only link made to it here is the
        // UICheckboxControlledObject that targets the Help object.
        UICheckbox chkHelp = Checkbox("chkHelp", ui, new Vector3(-4, 2.5f, 0), null, "OnActivate", false);
        UIPopupList themes = Make("cmbLatheTheme", ui, new Vector3(-3, 2.5f, 0)).AddComponent<UIPopupList>();
        themes.eventReceiver = machine;
        themes.functionName = "OnSelectedThemeChange";
        UICheckbox chkStartStop = Checkbox("chkStartStop", ui, new Vector3(-2, 2.5f, 0), machine, "OnStartStopChange", false);
        UIButton btnSwitchSides = Button("btnSwitchSides", ui, new Vector3(-1, 2.5f, 0), machine, "OnSwitchSide");
        UICheckbox chkSelectKnife = Checkbox("chkSelectKnife", ui, new Vector3(0, 2.5f, 0), machine, "OnSelectKnife", false);
        UISprite knifeImage = Make("KnifeImage", chkSelectKnife.gameObject, Vector3.zero).AddComponent<UISprite>();
        UILabel lblKnifePosition = Label("lblKnifePosition", ui, new Vector3(2, 2.5f, 0), "");
        UIButtonMessage unitToggle = lblKnifePosition.gameObject.AddComponent<UIButtonMessage>();
        unitToggle.target = machine;
        unitToggle.functionName = "OnKnifePositionUnitChange";

        // The knife panel, shown while chkSelectKnife is checked: knife types, then widths.
        GameObject panel = Make("KnifePanel", ui, new Vector3(0, 1.9f, 0));
        panel.SetActive(false);
        chkSelectKnife.gameObject.AddComponent<UICheckboxControlledObject>().target = panel;
        GameObject types = Make("KnifeTypes", panel, Vector3.zero);
        GameObject widths = Make("KnifeWidths", panel, new Vector3(2, 0, 0));
        var chkKnifeTypes = new UICheckbox[3];
        var chkKnifeWidths = new UICheckbox[3];
        for (int t = 0; t < 3; t++)
        {
            GameObject type = Make("KnifeType" + t, types, new Vector3(t - 1, 0, 0));
            Make("Foreground", type, Vector3.zero).AddComponent<UISprite>().spriteName = "Knife" + t;
            // Type 0 and width 1 start checked; each group shares a radioButtonRoot, so only one
            // box per group is checked at a time.
            chkKnifeTypes[t] = Checkbox("chkKnifeType" + t, type, Vector3.zero, null, "OnActivate", t == 0);
            chkKnifeTypes[t].radioButtonRoot = types.transform;
            // KnifeWidth serves both rows: a type option gets knife, image and the type receiver,
            // a width option gets widthIndex and the width receiver, and the remaining fields stay
            // unset.
            KnifeWidth option = chkKnifeTypes[t].gameObject.AddComponent<KnifeWidth>();
            option.knife = knifeObjects[t];
            option.knifeImageMenu = knifeImage;
            option.eventReceiverType = machine;
            option.functionNameType = "OnSelectKnifeType";

            chkKnifeWidths[t] = Checkbox("chkKnifeWidth" + t, widths, new Vector3(0.5f * t, 0, 0), null, "OnWidth", t == 1);
            chkKnifeWidths[t].radioButtonRoot = widths.transform;
            option = chkKnifeWidths[t].gameObject.AddComponent<KnifeWidth>();
            option.widthIndex = t;
            option.eventReceiverWidth = machine;
            option.functionNameWidth = "OnSelectKnifeWidth";
        }

        UISlider sliderHorizontal = Slider("sliderHorizontal", ui, new Vector3(-5, -2.5f, 0), machine, "OnHorizontalSliderChange");
        UISlider sliderVertical = Slider("sliderVertical", ui, new Vector3(-3.5f, -2.5f, 0), machine, "OnVerticalSliderChange");
        GameObject joystick = Make("Joystick", ui, new Vector3(0, -2.5f, 0));
        joystick.AddComponent<UIButton>();
        joystick.AddComponent<Joystick>();
        GameObject handles = Make("HorzHandles", ui, new Vector3(2, -2.5f, 0));
        UICheckbox chkHorzHandle1 = Checkbox("chkHorzHandle1", handles, Vector3.zero, machine, "OnHorzHandleChange", true);
        UICheckbox chkHorzHandle2 = Checkbox("chkHorzHandle2", handles, new Vector3(0.5f, 0, 0), machine, "OnHorzHandleChange", false);
        chkHorzHandle1.radioButtonRoot = chkHorzHandle2.radioButtonRoot = handles.transform;
        UICheckbox chkAutoMovement = Checkbox("chkAutoMovement", ui, new Vector3(3.5f, -2.5f, 0), machine, "OnAutoMovement", false);

        // The message window answers the Lathe.
        GameObject window = Make("MessageWindow", ui, new Vector3(0, -1.2f, 0));
        // The window starts inactive; its four buttons send OnButtonClick to the window itself,
        // while the window's own eventReceiver is the machine.
        window.SetActive(false);
        MessageWindow messageWindow = window.AddComponent<MessageWindow>();
        messageWindow.eventReceiver = machine;
        messageWindow.lblCaption = Label("lblMessageCaption", window, new Vector3(-2, 0, 0), "");
        messageWindow.lblText = Label("lblMessageText", window, Vector3.zero, "");
        messageWindow.btnOk = Button("btnOk", window, new Vector3(1, -0.5f, 0), window, "OnButtonClick").gameObject;
        messageWindow.btnYes = Button("btnYes", window, new Vector3(2, -0.5f, 0), window, "OnButtonClick").gameObject;
        messageWindow.btnNo = Button("btnNo", window, new Vector3(3, -0.5f, 0), window, "OnButtonClick").gameObject;
        messageWindow.btnCancel = Button("btnCancel", window, new Vector3(4, -0.5f, 0), window, "OnButtonClick").gameObject;

        // The help overlay, shown while chkHelp is checked or by a tutorial step.
        GameObject helpObject = Make("Help", ui, new Vector3(0, -1.8f, 0));
        helpObject.SetActive(false);
        chkHelp.gameObject.AddComponent<UICheckboxControlledObject>().target = helpObject;
        Help help = helpObject.AddComponent<Help>();
        help.type = Help.Type.Lathe;
        help.messageWindow = messageWindow;
        help.lblCaption = Label("lblHelpCaption", helpObject, new Vector3(-2, 0, 0), "");
        help.lblMessage = Label("lblHelpMessage", helpObject, Vector3.zero, "");
        help.btnPrev = Button("btnPrev", helpObject, new Vector3(-4, 0, 0), helpObject, "OnMovePrev").gameObject;
        help.btnNext = Button("btnNext", helpObject, new Vector3(-3, 0, 0), helpObject, "OnMoveNext").gameObject;
        help.btnSkip = Button("btnSkip", helpObject, new Vector3(3, 0, 0), helpObject, "OnSkip").gameObject;
        help.hand = Make("Hand", helpObject, Vector3.zero);

        lathe.cameraHelper = cameraHelper;
        lathe.helpWindow = help;
        lathe.messageWindow = messageWindow;
        lathe.chkStartStop = chkStartStop;
        lathe.chkSelectKnife = chkSelectKnife;
        // The tutorial references are type 0 and width 0, although width 1 is the one that starts
        // checked.
        lathe.chkSelectKnifeTypeTutorial = chkKnifeTypes[0];
        lathe.chkSelectKnifeWidthTutorial = chkKnifeWidths[0];
        lathe.btnSwitchSides = btnSwitchSides;
        lathe.chkHelp = chkHelp;
        lathe.cmbLatheTheme = themes;
        lathe.sliderHorizontal = sliderHorizontal;
        lathe.sliderVertical = sliderVertical;
        lathe.lblHorizontal = Label("lblHorizontal", ui, new Vector3(-4.5f, -2.5f, 0), "");
        lathe.lblVertical = Label("lblVertical", ui, new Vector3(-3, -2.5f, 0), "");
        lathe.joystick = joystick.GetComponent<UIButton>();
        lathe.chkHorzHandle1 = chkHorzHandle1;
        lathe.chkHorzHandle2 = chkHorzHandle2;
        lathe.chkAutoMovement = chkAutoMovement;
        lathe.lblKnifePosition = lblKnifePosition;
        // Twelve objects in this order; for the handles the entry is the group parent rather than
        // one checkbox, and for the joystick it is its GameObject.
        help.targets = new[] {
            chkSelectKnife.gameObject, chkKnifeTypes[0].gameObject, chkKnifeWidths[0].gameObject, btnSwitchSides.gameObject,
            chkStartStop.gameObject, themes.gameObject, btnBack.gameObject,
            sliderHorizontal.gameObject, sliderVertical.gameObject, joystick, handles, chkAutoMovement.gameObject };

        root.SetActive(true);
        return root;
    }

    public static GameObject BuildLoading()
    {
        var root = new GameObject("LoadingScene");
        root.SetActive(false);
        Slider slider = Make("Slider", root, Vector3.zero).AddComponent<Slider>();
        LoadingSceneUI loading = Make("LoadingSceneUI", root, Vector3.zero).AddComponent<LoadingSceneUI>();
        // A serialized field, filled as Unity fills it when it loads the scene.
        typeof(LoadingSceneUI).GetField("slider", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(loading, slider);
        root.SetActive(true);
        return root;
    }

    static GameObject Make(string name, GameObject parent, Vector3 localPosition)
    {
        var go = new GameObject(name);
        // The parent is set before the local position, so the given position is always relative to
        // the parent, wherever the parent stands.
        go.transform.parent = parent.transform;
        go.transform.localPosition = localPosition;
        return go;
    }

    static Mesh Box(Vector3 size)
    {
        var mesh = new Mesh();
        var corners = new Vector3[8];
        // Corner i takes its sign per axis from bit 0 (x), bit 1 (y) and bit 2 (z) of i: with size
        // (0.2, 0.1, 0.2), i = 5 gives (0.1, -0.05, 0.1).
        for (int i = 0; i < 8; i++)
            corners[i] = new Vector3((i & 1) == 0 ? -size.x / 2 : size.x / 2, (i & 2) == 0 ? -size.y / 2 : size.y / 2, (i & 4) == 0 ? -size.z / 2 : size.z / 2);
        mesh.vertices = corners;
        // Only the eight corners are set, and the bounds recalculated from them equal the
        // requested size centred on the origin.
        mesh.RecalculateBounds();
        return mesh;
    }

    static Material Material(string name)
    {
        // Each call makes a new Material on the Standard shader, so two materials with equal names
        // never share an instance.
        return new Material(Shader.Find("Standard")) { name = name };
    }

    /// <summary>An object drawn with a box mesh of the given size (none for a zero size).</summary>
    static Renderer Solid(string name, GameObject parent, Vector3 localPosition, Vector3 size)
    {
        GameObject go = Make(name, parent, localPosition);
        // The size goes into the mesh, not the transform's scale, so the children of a Solid keep
        // unscaled local positions.
        if (size != Vector3.zero) go.AddComponent<MeshFilter>().sharedMesh = Box(size);
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        // Every Solid starts with one Wood material; callers that need other materials replace the
        // whole array.
        renderer.sharedMaterials = new[] { Material("Wood") };
        return renderer;
    }

    static UILabel Label(string name, GameObject parent, Vector3 localPosition, string text)
    {
        UILabel label = Make(name, parent, localPosition).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    static UIButton Button(string name, GameObject parent, Vector3 localPosition, GameObject target, string functionName)
    {
        GameObject go = Make(name, parent, localPosition);
        UIButtonMessage message = go.AddComponent<UIButtonMessage>();
        message.target = target;
        message.functionName = functionName;
        return go.AddComponent<UIButton>();
    }

    static UICheckbox Checkbox(string name, GameObject parent, Vector3 localPosition, GameObject receiver, string functionName, bool startsChecked)
    {
        GameObject go = Make(name, parent, localPosition);
        // Every checkbox also gets a UIButton; receiver may be null, as for chkHelp and the knife
        // options.
        go.AddComponent<UIButton>();
        UICheckbox checkbox = go.AddComponent<UICheckbox>();
        checkbox.eventReceiver = receiver;
        checkbox.functionName = functionName;
        checkbox.startsChecked = startsChecked;
        return checkbox;
    }

    static UISlider Slider(string name, GameObject parent, Vector3 localPosition, GameObject receiver, string functionName)
    {
        UISlider slider = Make(name, parent, localPosition).AddComponent<UISlider>();
        // Every slider starts at 0.3, set before its receiver is assigned.
        slider.sliderValue = 0.3f;
        slider.eventReceiver = receiver;
        slider.functionName = functionName;
        return slider;
    }
}
