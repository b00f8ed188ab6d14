/*
 * Each instance is a menu toggle for one knife type or one knife width, and all instances share
 * the selected knife, the width index and the captured base scale as static state. A selection
 * sets Lathe.ChangingKnifeRequest and waits in a coroutine until Lathe's table movement clears it.
 * Only then does it show the knife, rescale it through SetWidth and notify an optional receiver by
 * SendMessage.
 */
using UnityEngine;
using System.Collections;

public class KnifeWidth : MonoBehaviour {
    public static GameObject SelectedKnife;
    public static int WidthIndex = 1;
    /// <summary>
    /// Unscaled knife-holder scale; the zero vector means no instance has captured it yet.
    /// </summary>
    private static Vector3 knifeScale = Vector3.zero;

    public int widthIndex;
    public GameObject knife;
    public UISprite knifeImageMenu;
    public GameObject eventReceiverType;
    public string functionNameType;
    public GameObject eventReceiverWidth;
    public string functionNameWidth;

    void Awake() {
        // Only the first instance that has a knife records the scale, so later Awakes never
        // capture an already rescaled value.
        if (knife == null || knifeScale != Vector3.zero)
            return;
        
        knifeScale = knife.transform.parent.localScale;
    }

    void OnWidth(bool state) {
        if (!state)
            return;

        WidthIndex = widthIndex;
        StartCoroutine(ChangeKnifeWidth());
    }

    void OnActivate(bool state) {
        if (!state) {
            if (SelectedKnife != null)
                SelectedKnife.SetActive(false);
            return;
        }

        SelectedKnife = knife;
        StartCoroutine(ChangeKnife());
    }

    IEnumerator ChangeKnife() {
        Lathe.ChangingKnifeRequest = true;
        // Lathe.MoveTable clears the flag once the table has backed past its starting position, so
        // the knife is swapped while retracted.
        while (Lathe.ChangingKnifeRequest)
            yield return null;

        SelectedKnife.SetActive(true);
        // The menu icon copies the sprite name of the sibling "Foreground" sprite of this toggle.
        knifeImageMenu.spriteName = transform.parent.Find("Foreground").GetComponent<UISprite>().spriteName;
        SetWidth();
        
        if (eventReceiverType == null)
            yield break;
        eventReceiverType.SendMessage(functionNameType, SendMessageOptions.DontRequireReceiver);
    }

    IEnumerator ChangeKnifeWidth() {
        Lathe.ChangingKnifeRequest = true;
        while (Lathe.ChangingKnifeRequest)
            yield return null;

        SetWidth();
        
        if (eventReceiverWidth == null)
            yield break;
        eventReceiverWidth.SendMessage(functionNameWidth, SendMessageOptions.DontRequireReceiver);
    }

    public static void SetWidth() {
        if (SelectedKnife == null)
            return;

        // Index 0 gives 0.4, 1 gives 0.55 and any other value gives 0.7; a base scale of (2,2,2)
        // at index 1 becomes (1.1,1.1,1.1).
        float value = (KnifeWidth.WidthIndex == 0 ? 0.4f : (KnifeWidth.WidthIndex == 1 ? 0.55f : 0.7f));
        // Scaling always starts from the captured base scale, so repeated calls never compound.
        Vector3 scale = knifeScale;
        scale.Set(scale.x * value, scale.y * value, scale.z * value);
        SelectedKnife.transform.parent.localScale = scale;
    }
}
