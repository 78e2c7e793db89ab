/*
 * Click handler that calls ShowWindow on the AddFriendClick singleton.
 */
using UnityEngine;

public class FriendPageAddButton : MonoBehaviour {
	public void Click() {
		AddFriendClick.GetInstance ().ShowWindow ();
	}
}
