// Replaces NGUI, the UI kit, which no registry serves: a small working version written from the
// game's calls. Labels, sprites and buttons keep their values; UICamera hands input events on.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
}

public class UISprite : MonoBehaviour
{
	public string spriteName;
}

public class UIButton : MonoBehaviour
{
	/// <summary>A disabled button's collider is off, so it gets no input events.</summary>
	public bool isEnabled = true;
}

public static class UICamera
{
	/// <summary>
	/// Sends an input event (OnClick, OnPress) to a UI object; false when its button is disabled.
	/// The release of a press (OnPress false) still reaches it, disabled or not.
	/// </summary>
	public static bool Notify(GameObject go, string funcName, object obj)
	{
		UIButton button = go.GetComponent<UIButton>();
		if (button != null && !button.isEnabled && obj is not false) return false;
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		return true;
	}
}

/// <summary>Forwards its object's click to target.functionName, with the clicked object.</summary>
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (target != null) target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
