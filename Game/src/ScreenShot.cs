/*
 * Captures a screen rectangle at the end of the frame, saves it as a PNG in persistent storage,
 * then passes the texture to a caller's callback. Each capture request replaces the stored
 * callback, so overlapping captures all report to the latest one.
 */
using System.Collections;
using UnityEngine;

public class ScreenShot : MonoBehaviour
{
    /// <summary>
    /// Holds the most recently awakened instance and stays null until some Awake runs.
    /// </summary>
    static ScreenShot _instance = null;
    public static ScreenShot GetInstance()
    {
        return _instance;
    }
    void Awake()
    {
        _instance = this;
    }

    public delegate void PictureShot(Texture2D tex);
	public PictureShot onpictureshot;
    public void SetCallback(PictureShot callback)
    {
        onpictureshot = callback;
    }
    void shotcallback(Texture2D tex)
    {
        if (onpictureshot != null)
        {
            onpictureshot(tex);
        }
    }

    public void ShotSharePicture(Rect textrect,PictureShot callback)
    {
        SetCallback(callback);
        StartCoroutine(DoScreenShot(textrect));
    }
	IEnumerator DoScreenShot(Rect textrect)
	{
		// Waiting lets ReadPixels copy the finished frame.
		yield return new WaitForEndOfFrame ();
		//创建新的纹理
		Texture2D tex = new Texture2D ((int)textrect.width, (int)textrect.height, TextureFormat.RGB24, false);
		//保存数据
		tex.ReadPixels (textrect, 0, 0);
		tex.Apply ();
		Texture2D t = tex;
		//转换纹理到PNG格式
		byte[] bytes = tex.EncodeToPNG();
		//存储文件
		string oldFilePath = Application.persistentDataPath + "/sharepicture.png";
		// Every capture overwrites this same file.
		System.IO.File.WriteAllBytes(oldFilePath, bytes);

        shotcallback(t);
	}
}
