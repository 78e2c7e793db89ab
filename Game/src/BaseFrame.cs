using UnityEngine;

/// <summary>
/// The kinds of element the page description builds, one per bf* descriptor class.
/// </summary>
public enum BaseFrameType {
	bfButton,
	bfImage,
	bfPanel,
	bfPrefab,
	bfScrollPanel,
	bfText
}

/// <summary>
/// Base of the bf* descriptors of a page element: each sets its kind in its constructor.
/// </summary>
public class BaseFrame : MonoBehaviour {
	public BaseFrameType type;
}
