using UnityEngine;

/// <summary>
/// Bring an object (or its child) to top(front)
/// </summary>
public class BringToFront : MonoBehaviour {

	void OnEnable()
	{
		// Moving the object to the end of its parent's children makes Unity UI draw it over its
		// siblings whenever it is enabled.
		transform.SetAsLastSibling();
	}

}
