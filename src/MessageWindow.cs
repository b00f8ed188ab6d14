using System;
using UnityEngine;

/// <summary>
/// A window with a caption, a text and the buttons of its type. A button click hides the window
/// first, then hands the answer to the callback, or, when shown with a tag, to eventReceiver's
/// OnMessageWindowClose.
/// </summary>
public class MessageWindow : MonoBehaviour {
    public enum Type { Ok, YesNoCancel, Message }
    public enum Button { Ok, Yes, No, Cancel }

    public class Response {
        public Response(Button button, object tag) {
            Button = button;
            Tag = tag;
        }

        public Button Button { get; private set; }
        public object Tag { get; private set; }
    }

    public GameObject eventReceiver;
    public UILabel lblCaption;
    public UILabel lblText;
    public GameObject btnOk;
    public GameObject btnYes;
    public GameObject btnNo;
    public GameObject btnCancel;

    Action<Button> callback;
    object tag;

    public static bool IsShown { get; private set; }

    // The callers give no sign of what the last argument does, so it is kept without behaviour.
    public void Show(string caption, string text, Type type, Action<Button> callback, bool reserved) {
        Open(caption, text, type, callback, null);
    }

    public void Show(string caption, string text, Type type, object tag, bool reserved) {
        Open(caption, text, type, null, tag);
    }

    public void Show(string caption, string text, Type type, bool reserved) {
        Open(caption, text, type, null, null);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    void Open(string caption, string text, Type type, Action<Button> callback, object tag) {
        this.callback = callback;
        this.tag = tag;
        lblCaption.text = caption;
        lblText.text = text;
        btnOk.SetActive(type == Type.Ok);
        btnYes.SetActive(type == Type.YesNoCancel);
        btnNo.SetActive(type == Type.YesNoCancel);
        btnCancel.SetActive(type == Type.YesNoCancel);
        gameObject.SetActive(true);
        IsShown = true;
    }

    void OnDisable() {
        IsShown = false;
    }

    // Each button's click is forwarded here with the button (UIButtonMessage).
    void OnButtonClick(GameObject button) {
        Button pressed = button == btnYes ? Button.Yes : button == btnNo ? Button.No : button == btnCancel ? Button.Cancel : Button.Ok;
        Action<Button> answer = callback;
        object answerTag = tag;

        Hide();
        if (answer != null)
            answer(pressed);
        else if (answerTag != null)
            eventReceiver.SendMessage("OnMessageWindowClose", new Response(pressed, answerTag), SendMessageOptions.DontRequireReceiver);
    }
}
