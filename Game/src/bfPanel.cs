/*
 * Frame subclass that only sets its type to bfPanel.
 */
using UnityEngine;
using LitJson;

public class bfPanel : BaseFrame {
	public bfPanel() {
		type = BaseFrameType.bfPanel;
	}
}
