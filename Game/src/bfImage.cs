/*
 * Image frame with a preserveaspect setting; the constructor sets its frame type.
 */
using UnityEngine;

public class bfImage : BaseFrame {
	public string preserveaspect;
	public bfImage ()
	{
		type = BaseFrameType.bfImage;
	}
}
