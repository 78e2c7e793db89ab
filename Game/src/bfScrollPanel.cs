/*
 * Scrolling panel frame with a scroll direction; the constructor sets its frame type.
 */
using UnityEngine;

public class bfScrollPanel : BaseFrame {
    public string scrolldirection;

    public bfScrollPanel() {
        this.type = BaseFrameType.bfScrollPanel;
    }
}
