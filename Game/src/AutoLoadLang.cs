/*
 * Component holding only a key string and a fromFile flag.
 */
using UnityEngine;

public class AutoLoadLang : MonoBehaviour {
	public string key;
	public bool fromFile;
}
