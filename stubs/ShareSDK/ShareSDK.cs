// Stand-in for the ShareSDK for Unity core (cn.sharesdk.unity3d.ShareSDK, its enums and result delegates):
// sign-in and share answer on the engine stand-in's frame loop with data made from the platform; getUserInfo
// answers the credential first and the profile after the login that it starts.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
	public enum PlatformType { SinaWeibo = 1, QZone = 6, WeChatSession = 22, WeChatTimeline = 23, QQ = 24, WeChatFav = 37 }
	public enum ResponseState { Success = 1, Fail = 2, Cancel = 3 }

	public delegate void AuthResultEvent(ResponseState state, PlatformType type, Hashtable error);
	public delegate void GetUserInfoResultEvent(ResponseState state, PlatformType type, Hashtable user, Hashtable error);
	public delegate void GetCredentialResultEvent(ResponseState state, PlatformType type, Hashtable credential, Hashtable error);
	public delegate void ShareResultEvent(ResponseState state, PlatformType type, Hashtable shareInfo, Hashtable error, bool end);

	public static class ShareSDK
	{
		/// <summary>The state of the next answer (a test sets Cancel or Fail); back to Success once used.</summary>
		public static ResponseState NextState = ResponseState.Success;
		public static string CallbackObjectName { get; private set; }
		public static string AppKey { get; private set; }
		public static readonly Dictionary<PlatformType, Hashtable> Configs = new Dictionary<PlatformType, Hashtable>();

		public static void setCallbackObjectName(string name) { CallbackObjectName = name; }
		public static void open(string appKey) { AppKey = appKey; }
		public static void setPlatformConfig(PlatformType platform, Hashtable config) { Configs[platform] = config; }

		public static void authorize(PlatformType platform, AuthResultEvent callback)
		{
			Answer(platform, "authorize", (s, e) => callback(s, platform, e));
		}

		public static void getUserInfo(PlatformType platform, GetUserInfoResultEvent userCallback, GetCredentialResultEvent credentialCallback)
		{
			Answer(platform, "getUserInfo", (s, e) => {
				if (credentialCallback != null) credentialCallback(s, platform, s == ResponseState.Success ? CredentialOf(platform) : null, e);
				// The profile once the login that the credential starts, and the requests that its answer sends, have
				// been answered, as a phone fetches it after the token: on the second frame in a row with none pending.
				int quiet = 0;
				PlayerLoop.AddTicker(() => {
					quiet = PlayerLoop.PendingRequests == 0 ? quiet + 1 : 0;
					if (quiet < 2) return true;
					userCallback(s, platform, s == ResponseState.Success ? UserOf(platform) : null, e);
					return false;
				});
			});
		}

		public static void getCredential(PlatformType platform, GetCredentialResultEvent callback)
		{
			Answer(platform, "getCredential", (s, e) => callback(s, platform, s == ResponseState.Success ? CredentialOf(platform) : null, e));
		}

		public static void shareContent(PlatformType platform, Hashtable content, ShareResultEvent callback)
		{
			Answer(platform, "shareContent", (s, e) => callback(s, platform, s == ResponseState.Success ? content : null, e, true));
		}

		// Takes the state now and answers on the next tick of the frame loop, as the native side calls back later.
		static void Answer(PlatformType platform, string call, Action<ResponseState, Hashtable> answer)
		{
			ResponseState state = NextState;
			NextState = ResponseState.Success;
			Hashtable error = null;
			if (AppKey == null || !Configs.ContainsKey(platform))
			{
				state = ResponseState.Fail;
				error = new Hashtable { { "error_code", 1 }, { "error_msg", "platform not configured" } };
			}
			else if (state == ResponseState.Fail)
				error = new Hashtable { { "error_code", 2 }, { "error_msg", call + " failed" } };
			Debug.Log("ShareSDK " + call + " " + platform + ": " + state);
			PlayerLoop.AddTicker(() => { answer(state, error); return false; });
		}

		static bool IsWeChat(PlatformType p) { return p == PlatformType.WeChatSession || p == PlatformType.WeChatTimeline || p == PlatformType.WeChatFav; }

		static Hashtable UserOf(PlatformType p)
		{
			string avatar = "http://static.example/avatar/" + p + ".png";
			if (p == PlatformType.SinaWeibo)
				return new Hashtable { { "id", "openid-" + p }, { "name", "nick-" + p }, { "gender", "m" }, { "avatar_hd", avatar } };
			Hashtable user = new Hashtable { { "nickname", "nick-" + p }, { "province", "Beijing" }, { "city", "Beijing" } };
			if (IsWeChat(p)) { user["openid"] = "openid-" + p; user["sex"] = 1; user["headimgurl"] = avatar; }
			else { user["gender"] = "男"; user["figureurl_qq_2"] = avatar; }
			return user;
		}

		static Hashtable CredentialOf(PlatformType p)
		{
			Hashtable credential = new Hashtable { { "uid", "openid-" + p }, { "token", "token-" + p } };
			if (IsWeChat(p)) credential["refresh_token"] = "refresh-" + p;
			return credential;
		}
	}
}
