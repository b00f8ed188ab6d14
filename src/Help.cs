/*
 * Runs an in-game help panel in two modes: browsing, where the prev and next buttons cycle through
 * captioned entries and a hand pointer marks each entry's control, and tutorial mode, where one
 * step is shown with only a skip button. Awake builds the entry list for the lathe or product
 * screen from the targets array, OnEnable resets the panel to browsing, and Show switches to
 * tutorial mode after the object is activated. Callers close a finished step with Hide(type), and
 * skipping asks for confirmation before it records the tutorial as completed in saved data.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Help : MonoBehaviour {

    /// <summary>
    /// Chooses which entry list Awake builds.
    /// </summary>
    public enum Type { Lathe, Product }
    /// <summary>
    /// Tutorial steps that entries can be tagged with; None marks entries that carry no tutorial
    /// step.
    /// </summary>
    public enum TutorialType { None, Play, Interaction, MoveNext, UnlockProduct, TurnLatheOn, BackToProducts, SelectKnife, SelectKnifeType, SelectKnifeWidth, UseJoystick }

    public MessageWindow messageWindow;

    public UILabel lblCaption;
    public UILabel lblMessage;

    public GameObject btnPrev;
    public GameObject btnNext;
    public GameObject btnSkip;

    public GameObject hand;

    public Type type;
    /// <summary>
    /// Controls the entries point at, in entry order: the lathe list reads indices 0 to 11 and the
    /// product list 0 to 10, so the array needs at least 12 or 11 elements.
    /// </summary>
    public GameObject[] targets;

    /// <summary>
    /// Static, so these flags are shared by every Help instance; OnEnable and OnDisable track
    /// IsShown, Show sets IsTutorialMode and OnEnable clears it.
    /// </summary>
    public static bool IsShown { get; private set; }
    public static bool IsTutorialMode { get; private set; }

    public static bool TutorialPlayCompleted;
    public static bool TutorialInteractionCompleted;
    public static bool TutorialMoveNextCompleted;
    public static bool TutorialUnlockProductCompleted;
    public static bool TutorialTurnLatheOnCompleted;
    public static bool TutorialSelectKnifeCompleted;
    public static bool TutorialSelectKnifeTypeCompleted;
    public static bool TutorialSelectKnifeWidthCompleted;
    public static bool TutorialUseJoystickCompleted;
    public static bool TutorialBackToProductsCompleted;

    /// <summary>
    /// Index into Texts of the entry on screen; it keeps its value while the panel is hidden, so
    /// OnEnable resumes on the entry that was last shown.
    /// </summary>
    int currentIndex;
    List<HelpText> Texts;

    HelpText Current { get { return Texts[currentIndex]; } }

    /// <summary>
    /// Re-enters tutorial mode by looking up the current entry's type again, so an entry tagged
    /// None jumps to the first None entry.
    /// </summary>
    public void Show() {
        Show(Current.tutorialType);
    }

    public void Show(TutorialType type) {
        // When the object was inactive, activating it runs OnEnable, which sets browse mode and
        // shows the stored entry; the lines below then override that with tutorial mode, so they
        // must stay after this call.
        gameObject.SetActive(true);
        IsTutorialMode = true;
        btnPrev.SetActive(false);
        btnNext.SetActive(false);
        btnSkip.SetActive(true);
        // Takes the first entry tagged with type; type must be present in Texts for Current to be
        // readable afterwards.
        currentIndex = Texts.FindIndex(delegate (HelpText text) {
            return text.tutorialType == type;
        });
        SetActiveHelp();
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Closes the panel only when the tutorial is showing the step the caller just completed, and
    /// returns false otherwise; for example, Hide(TurnLatheOn) while the SelectKnife step is shown
    /// changes nothing.
    /// </summary>
    public bool Hide(TutorialType type) {
        if(IsTutorialMode == false ||
            gameObject.activeSelf == false ||
            Current.tutorialType != type) {
            return false;
        }
        gameObject.SetActive(false);
        return true;
    }

    void SetActiveHelp() {
        lblCaption.text = Current.caption;
        lblMessage.text = Current.description;
        // Moves the shared hand pointer onto this entry's control.
        Current.SetSelected();
    }

    void OnMoveNext() {
        // Steps forward with wraparound and skips entries whose control is not active in the
        // hierarchy; from index 11 of the lathe list it continues at 0.
        do {
            if(Texts.Count <= currentIndex + 1) {
                currentIndex = 0;
            } else currentIndex++;
        } while (Current.control.activeInHierarchy == false);
        SetActiveHelp();
    }

    void OnMovePrev() {
        // The same search run backwards: from index 0 it wraps to Texts.Count - 1.
        do {
            if(currentIndex - 1 < 0) {
                currentIndex = Texts.Count - 1;
            } else currentIndex--;
        } while (Current.control.activeInHierarchy == false);
        SetActiveHelp();
    }

    void OnSkip() {
        // The panel stays hidden while the confirmation dialog is up.
        gameObject.SetActive(false);
        messageWindow.Show("Warning", "Do you really want to skip tutorial?", MessageWindow.Type.YesNoCancel, delegate (MessageWindow.Button button) {
            // Any answer other than Yes, including Cancel, returns to the same tutorial step.
            if(button != MessageWindow.Button.Yes) {
                Show(Current.tutorialType);
            } else {
                UnityEngine.Analytics.Analytics.CustomEvent("Tutorial", new Dictionary<string, object>{
                    {"Status", "Skipped"}
                });
                // Marks the whole tutorial as completed in the saved data and writes it out.
                SaveStruct.Data.TutorialCompleted = true;
                SaveStruct.Save(false);
                Hide();
            }
        }, false);
    }

    void Awake() {
        // A shared static: every Help instance writes it, so the pointer belongs to whichever
        // instance woke last.
        HelpText.hand = hand;
        if(type == Type.Lathe) {
            Texts = new List<HelpText>() {
                new HelpText(TutorialType.SelectKnife, targets[0], 0, "Select knife menu", "Knives with different shapes for various carving purposes."),
                new HelpText(TutorialType.SelectKnifeType, targets[1], 0 , "Select knife tip", "Choose between several shapes of knife tips."),
                new HelpText(TutorialType.SelectKnifeWidth, targets[2], 0 , "Select knife width", "Choose between three different widths of knives: slim, regular and wide."),
                new HelpText(TutorialType.None, targets[3], 0, "Switch workpiece sides", "Turns the workpiece around for 180° (degrees)."),
                new HelpText(TutorialType.TurnLatheOn, targets[4], 0, "On/Off engine", "Starts or shuts down the engine."),
                new HelpText(TutorialType.None, targets[5], 0, "Theme of lathe", "Choose between different lathe themes."),
                new HelpText(TutorialType.BackToProducts, targets[6], 0, "Return to products", "Go back to products to view your creation."),
                new HelpText(TutorialType.None, targets[7], 180, "Horizontal movement speed", "Control the speed of engine movement from left to right or vice versa."),
                new HelpText(TutorialType.None, targets[8], 0, "Vertical movement speed", "Control the speed of the knife moving towards or away from the workpiece."),
                new HelpText(TutorialType.UseJoystick, targets[9], 180, "Joystick", "Maneuvers the knife towards or away from the workpiece in 8 different directions."),
                new HelpText(TutorialType.None, targets[10], 180, "Horizontal engine 1-2", "1-Carriage moves the cross slide in a longitudinal way.\n2-Cross slide moves the knife in a transverse way towards the workpiece."),
                new HelpText(TutorialType.None, targets[11], 180, "Automatic movement", "Check this option to be eble to stack joystick button and perform automatic movement of knife.")
            };
        } else if(type == Type.Product) {
            Texts = new List<HelpText>() {
                new HelpText(TutorialType.None, targets[0], 0, "Select Workpiece", "Click on the workpiece you would like to work on to select it."),
                new HelpText(TutorialType.None, targets[1], 0, "Copy", "Click on the workpiece you would like to duplicate and then click on copy."),
                new HelpText(TutorialType.None, targets[2], 0, "Paste", "Click on the workpiece you would like to replace and then click on paste.\nThe workpiece you previously copied will replace this one. However, you can only replace workpieces of the same size."),
                new HelpText(TutorialType.None,  targets[3], 0, "Reset", "If you are not satisfied with the selected workpiece, you can restart it by clicking on reset button. This will return the workpiece to its' original shape. However you will NOT be able to retrieve your work if you later on change your mind."),
                new HelpText(TutorialType.None, targets[4], 0, "Back", "Go back to main menu."),
                new HelpText(TutorialType.Play, targets[5], 0, "Play", "Click play to start working on the selected workpiece."),
                new HelpText(TutorialType.MoveNext, targets[6], 0, "Next product", "Move to next product."),
                new HelpText(TutorialType.None, targets[7], 0, "Previous product", "Move to previous product."),
                new HelpText(TutorialType.None, targets[8], 180, "Facebook", "Share product on your facebook wall.\nLike and/or comment this game on facebook."),
                new HelpText(TutorialType.Interaction, targets[9], 180, "Interaction", "CLick on the button and see what happens.\nThis button unlocks after all the workpieces have been milled."),
                new HelpText(TutorialType.UnlockProduct, targets[10], 180, "Unlock product", "Click on the button to unlock this product and enjoy milling. But don't forget you need to mill all parts of the product to be able to unlock next product!")
            };
        }
    }

    /// <summary>
    /// Each activation starts in browse mode with the prev and next buttons, and closes any message
    /// window that is still open; Show overrides this mode when it is the caller.
    /// </summary>
    void OnEnable() {
        if(MessageWindow.IsShown) {
            messageWindow.Hide();
        }
        IsShown = true;
        IsTutorialMode = false;
        btnPrev.SetActive(true);
        btnNext.SetActive(true);
        btnSkip.SetActive(false);
        SetActiveHelp();
    }

    void OnDisable() {
        IsShown = false;
    }

    /// <summary>
    /// One help entry: its tutorial tag, target control, pointer rotation and texts.
    /// </summary>
    class HelpText {
        public static GameObject hand;
        public TutorialType tutorialType { get; set; }
        public GameObject control { get; set; }
        /// <summary>
        /// Z rotation of the hand in degrees; the lists use 0 or 180 to flip it.
        /// </summary>
        int handRotation { get; set; }
        public string caption { get; private set; }
        public string description { get; private set; }
        public HelpText(TutorialType tutorialType, GameObject control, int handRotation, string caption, string description) {
            this.tutorialType = tutorialType;
            this.control = control;
            this.handRotation = handRotation;
            this.caption = caption;
            this.description = description;
        }
        public void SetSelected() {
            // With no control the hand is hidden and left where it was.
            hand.SetActive(control != null);
            if (control == null) return;
            hand.transform.position = control.transform.position;
            hand.transform.eulerAngles = new Vector3(0, 0, handRotation);
        }
    }
}
