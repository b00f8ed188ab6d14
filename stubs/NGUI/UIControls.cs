// Replaces NGUI, the UI kit, which no registry serves: checkboxes, sliders and popup lists
// written from the game's calls. A change sends the new value to eventReceiver.functionName.
using System.Collections.Generic;
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public bool startsChecked;
	public Transform radioButtonRoot;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	bool mChecked;
	bool mStarted;

	/// <summary>
	/// Before Start a set only changes the starting state; Start sends that state once. A radio
	/// member is unchecked only by checking another one.
	/// </summary>
	public bool isChecked
	{
		get { return mStarted ? mChecked : startsChecked; }
		set
		{
			if (!mStarted) startsChecked = value;
			else if (mChecked != value && (value || radioButtonRoot == null)) Set(value);
		}
	}

	void Start()
	{
		mStarted = true;
		mChecked = startsChecked;
		Send();
	}

	/// <summary>A click toggles the box; a checked radio member stays checked.</summary>
	void OnClick()
	{
		isChecked = !isChecked;
	}

	void Set(bool state)
	{
		// Checking one of a radio group unchecks the others first.
		if (state && radioButtonRoot != null)
			foreach (UICheckbox other in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
				if (other != this && other.radioButtonRoot == radioButtonRoot)
				{
					if (!other.mStarted) other.startsChecked = false;
					else if (other.mChecked) other.Set(false);
				}
		mChecked = state;
		Send();
	}

	void Send()
	{
		UICheckboxControlledObject controlled = GetComponent<UICheckboxControlledObject>();
		if (controlled != null && controlled.target != null) controlled.target.SetActive(mChecked);
		GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
		receiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>Beside a checkbox: its target is shown while the box is checked.</summary>
public class UICheckboxControlledObject : MonoBehaviour
{
	public GameObject target;
}

public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName;

	float mValue;

	/// <summary>From 0 to 1; a change sends the new value.</summary>
	public float sliderValue
	{
		get { return mValue; }
		set
		{
			value = System.Math.Clamp(value, 0f, 1f);
			if (mValue == value) return;
			mValue = value;
			Send();
		}
	}

	/// <summary>The starting value goes out once, as a change does.</summary>
	void Start() { Send(); }

	void Send()
	{
		if (eventReceiver != null) eventReceiver.SendMessage(functionName, mValue, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";

	string mSelection;

	/// <summary>A change sends the newly selected item.</summary>
	public string selection
	{
		get { return mSelection; }
		set
		{
			if (mSelection == value) return;
			mSelection = value;
			if (eventReceiver != null) eventReceiver.SendMessage(functionName, mSelection, SendMessageOptions.DontRequireReceiver);
		}
	}
}
