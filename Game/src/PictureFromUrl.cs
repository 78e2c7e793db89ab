/*
 * Shows a sprite on this object's Image, loading it asynchronously through ResourceLoad for http
 * addresses and locally otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class PictureFromUrl : MonoBehaviour {

    void applypicture(Sprite s)
    {
       if (gameObject.activeSelf == true && gameObject.GetComponent<Image>() != null )
       {
            gameObject.GetComponent<Image>().sprite = s;
       }
    }

    public void SetPicture(string url)
    {
        // The scheme check ignores case.
        if (url.ToLower().StartsWith("http"))
        {
            ResourceLoad.GetInstance().requireImage(url, true, new ResourceLoad.ImageOKEvent(applypicture));
        }
        else
        {
            Sprite s = Global.LoadSprite(url);
            applypicture(s);
        }
    }
	
}
