/*
 * Writes each string passed to recvMessage to the log, with a fixed prefix.
 */
using UnityEngine;

public class PushTest : MonoBehaviour
{


	void recvMessage (string jsonString)
	{
		Debug.Log ("MiPush:\t" + jsonString);
	}
}
