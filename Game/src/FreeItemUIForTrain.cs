/*
 * Fills one game row from a JSON record with a thumbnail, name and type name, or hides the data
 * panel on null.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class FreeItemUIForTrain:FreeItemUI {
    public PictureFromUrl GameImage;
    public Text GameName;
    public Text About;

    public override void SetData (JsonData value, int index) {
        if (value != null) {
            if (!datapanel.activeSelf) {
                datapanel.SetActive (true);
            }
            // The picture path is the fixed folder prefix followed by the gmid value.
            GameImage.SetPicture ("Gamethunmbnials/" + value ["gmid"]);
            GameName.text = value["name"].ToString();
            About.text = Global.GetGameTypeName((int)value["type"]);
        } else {
            if (datapanel.activeSelf) {
                datapanel.SetActive (false);
            }
        }
        textindex = index;
    }
}
