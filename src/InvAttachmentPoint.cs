using UnityEngine;

/// <summary>
/// Add this script to your attachment points, such as "Hips", "Left Hand", and "Right Hand",
/// to specify where you want item models to be attached.
/// </summary>

[AddComponentMenu("NGUI/Examples/Item Attachment Point")]
public class InvAttachmentPoint : MonoBehaviour
{
	/// <summary>
	/// Attachment point's slot (for example "chest").
	/// </summary>

	public InvBaseItem.Slot slot;

	GameObject mPrefab;
	GameObject mChild;

	/// <summary>
	/// Attach the specified object to this attachment point.
	/// After this function is called the attachment point owns the object, and will destroy it when it's no longer needed.
	/// </summary>

	public GameObject Attach (GameObject prefab)
	{
		// Attaching the same prefab again is a no-op that returns the existing child.
		if (mPrefab != prefab)
		{
			// Save the prefab
			mPrefab = prefab;

			// Delete the child object
			if (mChild != null) Destroy(mChild);

			// Passing null only destroys the current child.
			if (mPrefab != null)
			{
				// Convenience shortcut
				Transform trans = transform;

				// Instantiate the prefab
				mChild = (GameObject)Instantiate(mPrefab, trans.position, trans.rotation);

				// Transform properties should be preserved -- just like if the object was parented
				Transform t = mChild.transform;
				// Parented after instantiation and then reset, so the child sits exactly at the
				// point with unit scale whatever the prefab's own transform.
				t.parent = trans;
				t.localPosition = Vector3.zero;
				t.localRotation = Quaternion.identity;
				t.localScale = Vector3.one;
			}
		}
		return mChild;
	}
}
