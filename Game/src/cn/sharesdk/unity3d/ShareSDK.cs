/*
 * Serializable configuration types for the ShareSDK sharing library, plus the abstract interface
 * that platform implementations provide. DevInfoSet holds one settings object per share target.
 * Each settings object derives from DevInfo, adds a type code constant and a SortId, and keeps its
 * credentials and flags as strings. ShareSDKUtilsInterface lists the operations: registering the
 * app key with a Hashtable of platform configs, authorization, user info, sharing to one or
 * several platforms, share menus and views, friend lists and auth info.
 */
using System.Collections;
using cn.sharesdk.unity3d;
using UnityEngine;
using UnityEngine.UI;

namespace cn.sharesdk.unity3d
{
	[System.Serializable]
	public class AppKey 
	{
		public string appKey = "YOUR_SHARESDK_APP_KEY";
	}
	
	[System.Serializable]
	public class DevInfoSet
	{
		public SinaWeiboDevInfo sinaweibo;
		public QQ qq;
		public QZone qzone;
		public Wechat wechat;
		public WechatMoments wechatMoments;
		public WechatFavorite wechatFavorite;
	}
	
	public class DevInfo
	{
		/// <summary>
		/// Enable starts as true in every derived settings object.
		/// </summary>
		public bool Enable = true;
	}

	#region 新浪微博
	[System.Serializable]
	public class SinaWeiboDevInfo : DevInfo
	{
		/// <summary>
		/// type is a const, so each class's code is fixed and not stored per instance. SortId and
		/// ShareByAppClient are strings, not numbers or bools.
		/// </summary>
		public const int type = 1;
		public string SortId = "1";
		public string AppKey = "YOUR_WEIBO_APP_KEY";
		public string AppSecret = "YOUR_WEIBO_APP_SECRET";
		public string RedirectUrl = "https://api.weibo.com/oauth2/default.html";
		public string ShareByAppClient = "true";
	}
	#endregion
	
	#region QQ 和 QQ空间
	/// <summary>
	/// QQSeries and WechatSeries add nothing to DevInfo, and DevInfoSet holds neither.
	/// </summary>
	[System.Serializable]
	public class QQSeries: DevInfo
	{
	}
	
	#region QQ空间
	[System.Serializable]
	public class QZone : DevInfo
	{
		public const int type = 6;
		public string SortId = "4";
		public string AppId = "YOUR_QZONE_APP_ID";
		public string AppKey = "YOUR_QZONE_APP_KEY";
		public string ShareByAppClient = "true";
	}
	#endregion
	#region QQ
	[System.Serializable]
	public class QQ : DevInfo
	{
		public const int type = 24;
		public string SortId = "2";
		public string AppId = "YOUR_QQ_APP_ID";
		public string AppKey = "YOUR_QQ_APP_KEY";
		public string ShareByAppClient = "true";
	}
	#endregion
	#endregion
	#region 微信 和 微信朋友圈 和 微信收藏
	[System.Serializable]
	public class WechatSeries: DevInfo
	{
	}
	
	#region 微信好友
	[System.Serializable]
	public class Wechat: DevInfo
	{
		public const int type = 22;
		public string SortId = "5";
		public string AppId = "YOUR_WECHAT_APP_ID";
		public string AppSecret = "YOUR_WECHAT_APP_SECRET";
		public string BypassApproval = "false";
	}
	#endregion
	#region 微信朋友圈
	[System.Serializable]
	public class WechatMoments : DevInfo
	{
		public const int type = 23;
		public string SortId = "6";
		public string AppId = "YOUR_WECHAT_APP_ID";
		public string AppSecret = "YOUR_WECHAT_APP_SECRET";
		public string BypassApproval = "false";
	}
	#endregion
	#region 微信收藏
	[System.Serializable]
	public class WechatFavorite : DevInfo
	{
		public const int type = 37;
		public string SortId = "7";
		public string AppId = "YOUR_WECHAT_APP_ID";
		public string AppSecret = "YOUR_WECHAT_APP_SECRET";
	}
	#endregion
	#endregion
	public abstract class ShareSDKUtilsInterface
	{
		public abstract void RigisterAppAndSetPlatformConfig (string appKey, Hashtable configs);
		/// <summary>
		/// Methods taking reqID return void, so their outcomes are not returned from the call.
		/// IsAuthorizedValid, IsClientValid and GetAuthInfo answer directly.
		/// </summary>
		public abstract void Authorize (int reqID, PlatformType platform);
		public abstract void CancelAuthorize (PlatformType platform);
		public abstract bool IsAuthorizedValid (PlatformType platform);
		public abstract bool IsClientValid (PlatformType platform);
		public abstract void GetUserInfo (int reqID, PlatformType platform);
		public abstract void ShareContent (int reqID, PlatformType platform, Hashtable content);
		public abstract void ShareContent (int reqID, PlatformType[] platforms, Hashtable content);
		public abstract void ShowShareMenu (int reqID, PlatformType[] platforms, Hashtable content, int x, int y);
		public abstract void ShowShareView (int reqID, PlatformType platform, Hashtable content);
		public abstract void GetFriendList (int reqID, PlatformType platform, int count, int page);
		public abstract void AddFriend (int reqID, PlatformType platform, string account);
		public abstract Hashtable GetAuthInfo (PlatformType platform);
		public abstract void CloseSSOWhenAuthorize (bool open);
	}
}
