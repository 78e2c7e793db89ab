/*
 * Frame subclass that only sets its type to bfPrefab.
 */
using UnityEngine;
using LitJson;

public class bfPrefab : BaseFrame {
	public bfPrefab() {
		type = BaseFrameType.bfPrefab;
	}
}
