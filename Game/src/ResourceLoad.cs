/*
 * Loads images as sprites for callers, either straight from the network or through a disk cache
 * under persistentDataPath/imagecache. A cached image's file name is an img_ prefix plus a hex
 * string derived from the MD5 of its URL. A JSON map of download stamps, saved in PlayerPrefs
 * under expiredata, decides when a cached file is fetched again. Every load runs as a coroutine on
 * this persistent component, so callbacks arrive on a later frame, and a cached download always
 * ends by reading the written file back from disk. Separate helpers report the cache size and
 * delete cached files.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using LitJson;
using UnityEngine.UI;

public class ResourceLoad : MonoBehaviour {

	/// <summary>
	/// Filled lazily by GetInstance; Awake keeps the object across scene loads, so the cached
	/// reference stays valid after a level change.
	/// </summary>
	private static ResourceLoad _instance;

	public delegate void ClearFinish();
	public delegate void ImageOKEvent(Sprite s);

	/// <summary>
	/// Maps cache file names to the ComTime value stamped when their download was started; it is
	/// reloaded from PlayerPrefs at each cached request and written back at the end of it.
	/// </summary>
	private JsonData expireData = new JsonData();

	void Awake()
	{
		DontDestroyOnLoad(this);
	}

	/// <summary>
	/// On first use this finds an active ResourceLoad in the scene; if there is none it logs an
	/// error and returns null, and the next call searches again.
	/// </summary>
	public static ResourceLoad GetInstance()
	{
		if(!_instance)
		{
			_instance = (ResourceLoad) FindObjectOfType(typeof(ResourceLoad));
			if(!_instance)
			{
				Debug.LogError("There needs to be one active ResourceLoad script on a GameObject in your scene.");
			}
		}		
		return _instance;
	}	

	public void requireImage(string url, bool cache, ImageOKEvent callback)
	{
		Utils.print(LogLevel.DEBUG, "File URL:---> {0}", url);

		// Seconds a cached file stays fresh; -1 turns the age check off, so files from that one
		// URL prefix are reused for as long as they exist on disk.
		long timelimit;
		if(url.StartsWith("http://wx.qlogo.cn"))
		{
			timelimit = -1;
		}
		else
		{
			timelimit = 3 * 24 * 1 * 60 * 60; //3 days for expiring image file 
		}

		if(cache)
		{
			String imageName = MD5Create(url);
			String filePath = Path.Combine(Application.persistentDataPath + "/imagecache/", "img_" + imageName);

			string teststr = PlayerPrefs.GetString("expiredata");
			if(!string.IsNullOrEmpty(teststr))
			{
				expireData = JsonMapper.ToObject(teststr);
			}

			if(File.Exists(filePath))
			{
				if(timelimit != -1)
				{
					if(expireData.Keys.Contains(imageName))
					{						
						long nowtime = Global.ComTime();
						// The stamp difference is compared with the window times 1000, so the
						// check assumes ComTime counts milliseconds: 3 days is 259,200 s, giving a
						// limit of 259,200,000.
						if((nowtime - (long)expireData[imageName]) > timelimit * 1000)
						{
							Utils.print(LogLevel.DEBUG, "File expired, need to downlond again");
							DownloadFromNetwork(url, callback);
							long nowtime1 = Global.ComTime();
							// The coroutine has only been started here, so the stamp records when
							// the request began rather than when the file was written.
							expireData[imageName] = nowtime1;
						}
						else 
						{
							Utils.print(LogLevel.DEBUG, "File doesn't expired and exist at {0}", filePath);
							LoadFromLocal(filePath, callback, imageName);
						}
					}
					else
					{
						// A file on disk with no stamp is downloaded again and stamped now.
						Utils.print(LogLevel.DEBUG, "Key {0} not exist", imageName);
						long nowtime1 = Global.ComTime();
						expireData[imageName] = nowtime1;
						DownloadFromNetwork(url, callback);
					}
				}
				else
				{
					Utils.print(LogLevel.DEBUG, "File exist at {0}", filePath);
					LoadFromLocal(filePath, callback, imageName);
				}
			}
			else
			{
				Utils.print(LogLevel.DEBUG, "File doesn't exist, create it at---> {0}", filePath);
				long nowtime1 = Global.ComTime();
				// Missing files are stamped even when timelimit is -1, so the map also gains
				// entries for the URL prefix that is never aged.
				expireData[imageName] = nowtime1;
				DownloadFromNetwork(url, callback);
			}

			// Saving after whichever branch ran keeps the new stamp even though the download
			// itself is still in flight.
			String teststr1 = expireData.ToJson();
			PlayerPrefs.SetString("expiredata", teststr1);
		}
		else
		{
			Utils.print(LogLevel.DEBUG, "Load From Network directly");
			// Uncached loads touch neither the disk nor the stamp map.
			LoadFromNetwork(url, callback);
		}
	}

	/// <summary>
	/// Only files whose names start with img_ are removed; the stamp map in PlayerPrefs is left as
	/// it is.
	/// </summary>
	public void clearCache(ClearFinish callback)
	{
		DirectoryInfo dir=new DirectoryInfo(Application .persistentDataPath  + "/imagecache/");
		cache(dir, callback);
	}

	/// <summary>
	/// Unlike clearCache, this removes every file in dir and in all its subdirectories, whatever
	/// the name, but leaves the directories themselves.
	/// </summary>
	public void deleteFiles(DirectoryInfo dir)
	{
		deleteFilesInDirectory(dir);
	}

	public String getCacheFileSize()
	{
		DirectoryInfo dir=new DirectoryInfo(Application .persistentDataPath  + "/imagecache/");
		long totalsize = 0;
		if(dir == null || !dir.Exists)
		{
			Utils.print(LogLevel.DEBUG, "Directory Doesn't Exist");
			return "0.0M";
		}

		FileInfo[] files=dir.GetFiles();       
		if(files != null)
		{
			for(int i = 0;i < files.Length;i++)
			{
				if(files[i] != null && files[i].Name.StartsWith("img_"))
				{
					totalsize += files[i].Length;
				}
			}
		}

		// Sizes are given in decimal megabytes with one decimal place: 2,500,000 bytes gives 2.5M.
		// Only img_ files are counted.
		String filesize = string.Format("{0:F1}M", totalsize * 0.000001f);
		return filesize;
	}

	private void cache(DirectoryInfo dirs, ClearFinish callback)
	{        
		// When the folder is missing the method returns before callback runs, so a caller waiting
		// on ClearFinish gets no signal in that case.
		if(dirs == null || !dirs.Exists)
		{
			Utils.print(LogLevel.DEBUG, "Directory Doesn't Exist");
			return;
		}		

        FileInfo[] files=dirs .GetFiles();       
		if(files != null)
		{
			for(int j=0;j<files.Length;j++)
			{
				if(files[j] != null && files[j].Name.StartsWith("img_"))
				{
					files[j].Delete();
					files[j] = null;
				}
			}
			files = null;
		}

		callback();
	}

	private void deleteFilesInDirectory(DirectoryInfo dirs)
	{
		if(dirs == null || !dirs.Exists)
		{
			Utils.print(LogLevel.DEBUG, "Directory Doesn't Exist");
			return;
		}

		// Subdirectories are emptied first, depth first, and then this directory's own files are
		// deleted.
		DirectoryInfo[] dirInfo=dirs .GetDirectories();
		if(dirInfo != null)
		{
	        for(int k = 0; k < dirInfo.Length; k++)
	        {
				if(dirInfo[k] != null)
				{
					deleteFilesInDirectory(dirInfo[k]);
				}
	        }
			dirInfo = null;
		}
        FileInfo[] files=dirs .GetFiles();       
		if(files != null)
		{
	        for(int j=0;j<files.Length;j++)
	        {
				if(files[j] != null)
				{
					Utils.print(LogLevel.DEBUG, "Delete File: {0}\n", files[j].FullName);
		            files[j].Delete();
					files[j] = null;
				}
	        }
			files = null;
		}
	}

	String MD5Create(String str)
    {
        MD5CryptoServiceProvider md5CSP = new MD5CryptoServiceProvider();

		// Only bytes 4 to 11 of the 16-byte hash are used. BitConverter turns them into 8
		// hyphen-joined pairs (23 characters), which become a 16-character lowercase hex name.
		String fileNameStr = BitConverter.ToString(md5CSP.ComputeHash(System.Text.Encoding.Default.GetBytes(str)), 4, 8);
        fileNameStr = fileNameStr.Replace("-", string.Empty);
        return fileNameStr.ToLower();
    }

	void DownloadFromNetwork(string url, ImageOKEvent callback)
	{
		StartCoroutine(downloadFromNetwork(url, callback));
	}


	void LoadFromNetwork(string url, ImageOKEvent callback)
	{
		StartCoroutine(loadFromNetwork(url, callback));
	}

	void LoadFromLocal(string filePath, ImageOKEvent callback, string imagename)
	{
		StartCoroutine(loadFromLocal(filePath, callback, imagename));
	}

	IEnumerator downloadFromNetwork(string url, ImageOKEvent callback)
	{
		// The request is created before the folder check, so the download is already under way
		// while the cache folder is being created.
		WWW www = new WWW (url);	       
		DirectoryInfo dir=new DirectoryInfo(Application .persistentDataPath  + "/imagecache/");
		if(!dir.Exists)
		{
			dir.Create();
		}
		string imageName = MD5Create(url);
		string filePath = Path.Combine(Application.persistentDataPath + "/imagecache/", "img_" + imageName);
		
		// On error nothing is written, but the local load still runs. It shows any older file at
		// that path, or logs an error and never calls back if there is none.
		yield return www;
		if (www.error == null) {
			FileStream fs = File.Create (filePath);
			fs.Write (www.bytes, 0, www.bytes.Length);
			fs.Close ();
		} else {
			Debug.Log (www.error);
		}

		LoadFromLocal(filePath, callback, imageName);
	}

	IEnumerator loadFromNetwork(string url, ImageOKEvent callback)
	{
		WWW www = new WWW (url);	
		// Wait for download to complete
		yield return www;
		
		if (www.error == null) {
			// assign texture
			Texture2D texture = www.texture;
			if(texture != null)
			{
				// The sprite covers the whole texture, with its pivot at the centre and 100 pixels
				// per unit.
				Sprite sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f), 100);
				sprite.name = "thunmbnial";

				if (callback != null) {
					callback (sprite);
				}
			}
			else
			{
				// When the response has no texture, a bundled fallback sprite is sent instead so
				// the callback still fires; on a network error it does not fire.
				Sprite sprite = Global.LoadSprite ("Texture/3");
				sprite.name = "thunmbnial";

				if (callback != null) {
					callback (sprite);
				}
			}
		} else {
			Debug.Log (www.error);
		}
	}

	IEnumerator loadFromLocal(string filepath, ImageOKEvent callback, string imagename)
	{
		WWW www = new WWW ("file://" + filepath);	       
		yield return www;
		
		if (www.error == null) {
			Texture2D texture = www.texture;
			Sprite sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f), 100);
			// The sprite is named after its cache key, unlike network sprites, which all share one
			// fixed name.
			sprite.name = imagename;

			if (callback != null) {
				callback (sprite);
			}

		} else {
			Debug.Log (www.error);
		}
	}


}
