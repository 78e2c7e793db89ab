using UnityEngine;

/// <summary>
/// The page's UI description reader. The objects it would build are the scene's own here, so once it is
/// enabled it reports them ready: Finished turns true and onxmlinited is raised.
/// </summary>
public class ReadXML : MonoBehaviour {
	public delegate void XmlInited();
	public event XmlInited onxmlinited;

	public bool Finished { get; private set; }

	void Start() {
		Finished = true;
		if (onxmlinited != null) {
			onxmlinited();
		}
	}
}
