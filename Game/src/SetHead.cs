/*
 * Scene singleton that fetches head sprites and relays them through two events, one for the
 * player's head and one for the enemy's. Remote URLs go through ResourceLoad.requireImage, whose
 * callbacks raise the matching event when the image returns. The loadDefault methods load a sprite
 * by resource path and raise the event immediately. Subscribers must attach before a request, or
 * they miss the result.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class SetHead : MonoBehaviour
{
    private static SetHead _instance;

    public static SetHead GetInstance()
    {
        // The first call finds an instance with FindObjectOfType and caches it. If none is found,
        // it logs an error and returns null.
        if (!_instance)
        {
            _instance = (SetHead)FindObjectOfType(typeof(SetHead));

            if (!_instance)
                Debug.LogError("There needs to be one active SetHead script on a GameObject in your scene.");
        }

        return _instance;
    }

	#region callback sort/filter event dispatcher
    public delegate void ImageReturn(Sprite sprite);	
	
	public event ImageReturn onHeadImageReturn;

    public event ImageReturn onEnemyHeadReturn;
	#endregion

    public void requireHeadImage(string url)
    {
        // Player and enemy requests differ in the boolean passed to requireImage and in which
        // event the result reaches.
        ResourceLoad.GetInstance().requireImage(url,true,getImage);
    }

    public void requireEnemyHeadImage(string url)
    {
        ResourceLoad.GetInstance().requireImage(url,false, getEnemyImage);
    }

    void getImage(Sprite sprite)
    {
        Utils.print(LogLevel.DEBUG, "getImage");
        // The null check skips raising the event when nobody is subscribed. The sprite itself may
        // be null and is passed on unchanged.
        if(onHeadImageReturn != null)
        {
            onHeadImageReturn(sprite);
        }
    }

    void getEnemyImage(Sprite sprite)
    {
        Utils.print(LogLevel.DEBUG, "getEnemyImage");
        if(onEnemyHeadReturn != null)
        {
            onEnemyHeadReturn(sprite);
        }
    }

    public void loadDefaultImage(string headimguri)
    {
        Utils.print(LogLevel.DEBUG, "loadDefaultImage");
        // The result is delivered synchronously, before this method returns, unlike
        // requireHeadImage.
        Sprite sprite = Global.LoadSprite(headimguri);
        if (onHeadImageReturn != null)
        {
            onHeadImageReturn(sprite);
        }
    }

    public void loadEnemyDefaultImage(string headimguri)
    {
        Utils.print(LogLevel.DEBUG, "loadEnemyDefaultImage");
        Sprite sprite = Global.LoadSprite(headimguri);
        if (onEnemyHeadReturn != null)
        {
            onEnemyHeadReturn(sprite);
        }
    }
}
