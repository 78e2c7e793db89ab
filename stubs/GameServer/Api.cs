// The server stand-in's HTTP API, in-memory: answers POST /api/<name> with the JSON that the client's callbacks read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace GameServer {
	public static class Api {
		// checkversion: an upgrade is offered when the client's version is older than LatestVersion (null: never).
		public static string LatestVersion;
		public static bool ForceUpgrade;
		// How long every answer is held back (a slow network).
		public static TimeSpan Delay;

		class User {
			public string Guid, Username, Password, Code;
			public long CreateAt, LastLogin;
			public JsonObject Info;
			public int Exp;
			public int[] Prop = { 200, 200, 200, 200, 200, 200 };
			public Dictionary<string, int[]> Days = new Dictionary<string, int[]>();
			public HashSet<string> Friends = new HashSet<string>(), Requests = new HashSet<string>();
			public Dictionary<string, string> Settings = new Dictionary<string, string>();
			public List<JsonObject> Inbox = new List<JsonObject>();
		}
		class Upload { public string Guid, Gmid, Json; public int Mode, Correct, Total; public double Score, Avg; public long At; }
		class PkLog { public string Self, Peer, Type; public int SelfScore, PeerScore; public long At; }
		class Fail : Exception { public int Code; public Fail(int code) { Code = code; } }

		static readonly object gate = new object();
		static readonly JsonSerializerOptions opts = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		static Dictionary<string, User> users = new Dictionary<string, User>();
		static Dictionary<string, string> names = new Dictionary<string, string>(), tokens = new Dictionary<string, string>(), codes = new Dictionary<string, string>(), oauth = new Dictionary<string, string>();
		static List<Upload> uploads = new List<Upload>();
		static List<PkLog> logs = new List<PkLog>();
		static List<KeyValuePair<string, double>> assessments = new List<KeyValuePair<string, double>>();
		// Chat messages between two users, oldest first, each in its own millisecond.
		static List<JsonObject> chats = new List<JsonObject>();
		static Dictionary<string, List<Dictionary<string, string>>> received = new Dictionary<string, List<Dictionary<string, string>>>();
		static int counter;
		// Pushes sent with notify, by target guid, as the push service would deliver them to the device.
		public static Dictionary<string, List<Dictionary<string, string>>> Pushes = new Dictionary<string, List<Dictionary<string, string>>>();

		// Order of the six abilities; a game's "type" and the suggestion's "suggest" are the flag 1 << index.
		static readonly string[] Abilities = { "speed", "memory", "calc", "psolving", "flexi", "focus" };
		static readonly string[] LevelNames = { "新手", "学徒", "见习", "入门", "进阶", "熟练", "精通", "大师", "宗师", "传奇" };
		static readonly int[] LevelExp = { 0, 100, 300, 600, 1000, 1500, 2100, 2800, 3600, 4500 };
		// gmid, name, ability index, points for a correct / wrong answer: the client's GameList.txt (配对 1030 and
		// 麻将排序 1031 are not offered).
		internal static readonly (string Id, string Name, int Ability, int Correct, int Wrong)[] GameList =
			("顺序点击 1,逆序点击 1,记忆矩阵 1,旋转记忆 1,立体旋转记忆 1,颜色计数 5,数字比较 2,石头剪刀布 4,数字排序 0,符号填空 2,快速计算 2,箭头 4,"
			+ "开心眼镜 4,放风筝 4,真假颜色 5,不踩白块 0,猫狗吃食 5,红绿灯 0,等式比较 2,旋转小球 1,射箭 0,摇一摇 0,数鱼 5,捉蝴蝶 0,点击加法 2,"
			+ "一步回溯 1,独一无二 5,水果分类 3,燃烧的时钟 0,配对 1,麻将排序 3,双球杂耍 5,翻牌 1,弹球 0,吃货 1").Split(',')
			.Select((g, i) => ((1001 + i).ToString(), g.Split(' ')[0], int.Parse(g.Split(' ')[1]), 20, -15))
			.Where(g => g.Item1 != "1030" && g.Item1 != "1031").ToArray();

		public static void Reset() {
			lock (gate) {
				users.Clear(); names.Clear(); tokens.Clear(); codes.Clear(); oauth.Clear();
				uploads.Clear(); logs.Clear(); assessments.Clear(); chats.Clear(); received.Clear(); Pushes.Clear(); counter = 0;
				LatestVersion = null; ForceUpgrade = false; Delay = TimeSpan.Zero;
			}
		}

		// The forms received for an API name since the last Reset, oldest first (for tests).
		public static List<Dictionary<string, string>> Received(string name) {
			lock (gate) {
				return received.TryGetValue(name, out var l) ? l.Select(d => new Dictionary<string, string>(d)).ToList() : new List<Dictionary<string, string>>();
			}
		}

		public static string IpInfo(string ip) {
			var data = new JsonObject { ["ip"] = ip ?? "", ["country"] = "中国", ["area"] = "华东", ["region"] = "上海", ["city"] = "上海", ["county"] = "", ["isp"] = "电信" };
			return new JsonObject { ["code"] = 0, ["data"] = data }.ToJsonString(opts);
		}

		public static string Handle(string name, IFormCollection form) {
			var f = new Dictionary<string, string>();
			foreach (string k in form.Keys) f[k] = form[k].Count > 0 ? form[k][0] ?? "" : "";
			lock (gate) {
				if (!received.TryGetValue(name, out var l)) received[name] = l = new List<Dictionary<string, string>>();
				l.Add(f);
				int error = 0;
				JsonNode result;
				try { result = Dispatch(name, f); }
				catch (Fail e) { error = e.Code; result = new JsonObject(); }
				catch (Exception) { error = 500; result = new JsonObject(); }
				return new JsonObject { ["error"] = error, ["result"] = result }.ToJsonString(opts);
			}
		}

		static JsonNode Dispatch(string name, Dictionary<string, string> f) {
			string F(string k) => f.TryGetValue(k, out var v) ? v : "";
			int I(string k, int d = 0) => double.TryParse(F(k), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? (int)v : d;
			User Me() => tokens.TryGetValue(F("accesstoken"), out var g) && users.TryGetValue(g, out var u) ? u : throw new Fail(1003);
			User Other(string guid, int code) => guid != null && users.TryGetValue(guid, out var u) ? u : throw new Fail(code);
			switch (name) {
			case "signup": {
				string un = F("username").Trim();
				if (un == "" || F("password") == "") throw new Fail(2001);
				if (names.ContainsKey(un.ToLowerInvariant())) throw new Fail(1000);
				var u = NewUser(un, F("password"));
				SetInfo(u, f);
				return new JsonObject { ["guid"] = u.Guid };
			}
			case "signin": {
				if (!names.TryGetValue(F("username").Trim().ToLowerInvariant(), out var g)) throw new Fail(1001);
				var u = users[g];
				if (u.Password == null || u.Password != F("password")) throw new Fail(1002);
				return LoginResult(u);
			}
			case "oauthwechat": case "oauthqq": case "oauthweibo": {
				string openid = F("openid"), platform = name.Substring(5);
				if (openid == "") throw new Fail(3001);
				if (!oauth.TryGetValue(platform + ":" + openid, out var g)) {
					var nu = NewUser(platform + "_" + openid, null);
					// An empty nickname (the client takes the platform's) and the platform's avatar, at the sign-in stand-in's address.
					nu.Info["nickname"] = "";
					nu.Info["headimguri"] = "http://static.example/avatar/" + (platform == "wechat" ? "WeChatTimeline" : platform == "qq" ? "QZone" : "SinaWeibo") + ".png";
					oauth[platform + ":" + openid] = g = nu.Guid;
				}
				return LoginResult(users[g]);
			}
			case "signout":
				tokens.Remove(F("accesstoken"));
				return new JsonObject();
			case "userinfo":
				return UserJson(Me());
			case "updateuserinfo": {
				var u = Me();
				SetInfo(u, f);
				return UserJson(u);
			}
			case "updateuserpwd": {
				var u = Me();
				if (u.Password != F("password")) throw new Fail(1002);
				if (F("newpassword") == "") throw new Fail(2002);
				u.Password = F("newpassword");
				return new JsonObject();
			}
			case "resetuserpwd":
				if (!names.ContainsKey(F("username").Trim().ToLowerInvariant())) throw new Fail(1001);
				return new JsonObject();
			case "getinvitecode":
				return new JsonObject { ["invitecode"] = Me().Code };
			case "searchuserone":
				return names.TryGetValue(F("name").Trim().ToLowerInvariant(), out var sg) ? Brief(users[sg]) : throw new Fail(4001);
			case "searchuserbycode":
				return codes.TryGetValue(F("code").Trim().ToUpperInvariant(), out var cg) ? Brief(users[cg]) : throw new Fail(4001);
			// Lists are paged by offset/limit, newest message first; a limit of 0 means all.
			case "messages": {
				var u = Me();
				var live = u.Inbox.Where(m => (int)m["status"] != -1).Reverse().ToList();
				var list = new JsonArray(live.Skip(Math.Max(I("offset"), 0)).Take(I("limit", 10) > 0 ? I("limit", 10) : int.MaxValue).Select(m => m.DeepClone()).ToArray());
				return new JsonObject { ["messages"] = list, ["total"] = live.Count, ["unread"] = live.Count(m => (int)m["status"] == 0) };
			}
			case "updatemessage": {
				var m = Me().Inbox.FirstOrDefault(x => (string)x["_id"] == F("msgid")) ?? throw new Fail(3005);
				m["status"] = I("status");
				return new JsonObject();
			}
			case "cleanmessage":
				foreach (var m in Me().Inbox) m["status"] = -1;
				return new JsonObject();
			case "friends": {
				var u = Me();
				var all = u.Friends.Where(users.ContainsKey).Select(g => users[g]).OrderBy(x => x.CreateAt).ToList();
				var list = new JsonArray(all.Skip(Math.Max(I("offset"), 0)).Take(I("limit", 10) > 0 ? I("limit", 10) : int.MaxValue).Select(x => (JsonNode)Brief(x)).ToArray());
				return new JsonObject { ["timestamp"] = Now(), ["total"] = all.Count, ["friends"] = list };
			}
			case "removefriend": {
				var u = Me(); var o = Other(F("friend_guid"), 3010);
				u.Friends.Remove(o.Guid); o.Friends.Remove(u.Guid);
				return new JsonObject();
			}
			case "requestfriend": {
				var u = Me(); var o = Other(F("friend_guid"), 3011);
				if (o == u) throw new Fail(3011);
				if (!o.Friends.Contains(u.Guid) && o.Requests.Add(u.Guid))
					Send(o, "user.RequestFriend", UserMessage(u, Nick(u) + " 请求添加您为好友", null));
				return new JsonObject();
			}
			case "approvefriend": {
				var u = Me(); var o = Other(F("friend_guid"), 3012);
				if (o == u) throw new Fail(3012);
				u.Requests.Remove(o.Guid); o.Requests.Remove(u.Guid);
				if (u.Friends.Add(o.Guid) | o.Friends.Add(u.Guid))
					Send(o, "user.ApproveFriend", UserMessage(u, Nick(u) + " 同意添加您为好友", null));
				return new JsonObject();
			}
			case "requestfriendpk": {
				var u = Me(); var o = Other(F("friend_guid"), 3013);
				if (o == u || F("pktoken") == "") throw new Fail(3013);
				Send(o, "user.RequestFriendPK", UserMessage(u, Nick(u) + " 请求与您PK", F("pktoken")));
				return new JsonObject();
			}
			case "notify": {
				Me(); var o = Other(F("guid"), 3008);
				if (!Pushes.ContainsKey(o.Guid)) Pushes[o.Guid] = new List<Dictionary<string, string>>();
				Pushes[o.Guid].Add(new Dictionary<string, string> { ["title"] = F("title"), ["desc"] = F("desc"), ["payload"] = F("payload") });
				return new JsonObject();
			}
			// Chat with one user: up to 10 messages before time (ms), newest first.
			case "getuserinboxmsg": {
				var u = Me(); var o = Other(F("guid"), 3014);
				long before = long.TryParse(F("time"), out var bt) ? bt : long.MaxValue;
				var page = chats.Where(m => (string)m["from"] == u.Guid && (string)m["to"] == o.Guid || (string)m["from"] == o.Guid && (string)m["to"] == u.Guid)
					.Where(m => (long)m["time"] < before).Reverse().Take(10);
				return new JsonObject { ["msgs"] = new JsonArray(page.Select(m => m.DeepClone()).ToArray()) };
			}
			case "senduserinboxmsg": {
				var u = Me(); var o = Other(F("guid"), 3014);
				if (F("message") == "") throw new Fail(3014);
				long t = Now(); string id = NewId();
				chats.Add(new JsonObject { ["msgid"] = id, ["time"] = t, ["from"] = u.Guid, ["to"] = o.Guid, ["username"] = u.Username, ["message"] = F("message"), ["userinfo"] = InfoJson(u) });
				// The millisecond is over before the reply, so the next message and any later cursor come after it.
				while (Now() <= t) System.Threading.Thread.Sleep(1);
				return new JsonObject { ["timestamp"] = t, ["msgid"] = new JsonObject { ["msgid"] = id } };
			}
			case "ranklist": {
				var order = Ranked();
				int count = Math.Max(I("count", 10), 1), at = order.FindIndex(x => x.Guid == F("guid"));
				IEnumerable<int> idx;
				if (at < 0) idx = Enumerable.Range(0, Math.Min(count, order.Count));
				else if (I("sort") == 1) idx = Enumerable.Range(0, Math.Min(count, at)).Select(i => at - 1 - i);
				else idx = Enumerable.Range(at, Math.Min(count, order.Count - at));
				var list = new JsonArray(idx.Select(i => { var b = Brief(order[i]); b["rank"] = i + 1; return (JsonNode)b; }).ToArray());
				return new JsonObject { ["ranklist"] = list, ["total"] = order.Count };
			}
			case "rank": {
				var order = Ranked();
				string guid = F("guid") != "" ? F("guid") : (tokens.TryGetValue(F("accesstoken"), out var tg) ? tg : "");
				int at = order.FindIndex(x => x.Guid == guid);
				if (at < 0) throw new Fail(4001);
				return new JsonObject { ["guid"] = guid, ["rank"] = at + 1, ["total"] = order.Count };
			}
			case "uploaddata": {
				var u = Me();
				JsonObject j;
				try { j = JsonNode.Parse(F("json")) as JsonObject; } catch (JsonException) { j = null; }
				if (j == null || j["gmid"] == null) throw new Fail(3001);
				var r = j["result"] as JsonObject;
				var up = new Upload {
					Guid = u.Guid, Gmid = GmidOf(Str(j["gmid"])), Json = F("json"), Mode = (int)Num(j["mode"]), At = Now(),
					Score = Math.Max(Num(r?["score"]), 0), Avg = Num(r?["avgResponseTime"]), Correct = (int)Num(r?["correctCount"]), Total = (int)Num(r?["totalCount"]),
				};
				uploads.Add(up);
				Gain(u, up.Gmid, (int)up.Score);
				return new JsonObject();
			}
			case "uploadassessmentdata": {
				// A tester's result (signed in or not), kept by test; the answer is the share of the test's results not above it.
				JsonObject j;
				try { j = JsonNode.Parse(F("json")) as JsonObject; } catch (JsonException) { j = null; }
				if (j == null || j["assessmentid"] == null) throw new Fail(3001);
				string id = Str(j["assessmentid"]); double score = Num(j["score"]);
				assessments.Add(new KeyValuePair<string, double>(id, score));
				var same = assessments.Where(a => a.Key == id).ToList();
				return new JsonObject { ["percentage"] = D(same.Count(a => a.Value <= score) / (double)same.Count) };
			}
			case "maxscore": {
				var u = Me(); string gm = GmidOf(F("gmid"));
				var mine = uploads.Where(x => x.Guid == u.Guid && x.Gmid == gm).ToList();
				return new JsonObject { ["gmid"] = gm, ["maxscore"] = mine.Count == 0 ? 0 : (int)mine.Max(x => x.Score) };
			}
			case "gamerank": {
				var u = Me(); string gm = GmidOf(F("gmid"));
				var (b, e) = (Time(F("begintime")), Time(F("endtime")));
				var best = uploads.Where(x => x.Gmid == gm && In(x.At, b, e)).GroupBy(x => x.Guid)
					.Select(g => g.OrderByDescending(x => x.Score).First()).OrderByDescending(x => x.Score).ThenBy(x => x.At).ToList();
				int at = best.FindIndex(x => x.Guid == u.Guid);
				var bj = new JsonObject();
				if (at >= 0) bj = new JsonObject { ["score"] = D(best[at].Score), ["avgResponseTime"] = D(best[at].Avg), ["correctCount"] = best[at].Correct, ["totalCount"] = best[at].Total };
				return new JsonObject { ["gmid"] = gm, ["rank"] = at + 1, ["total"] = best.Count, ["best"] = bj };
			}
			case "sendpklog": {
				var u = Me();
				logs.Add(new PkLog { Self = u.Guid, Peer = F("peerguid"), Type = F("type"), SelfScore = I("selfscore"), PeerScore = I("peerscore"), At = Now() });
				return new JsonObject();
			}
			case "getpksummary": {
				var u = Me(); var (b, e) = (Time(F("begintime")), Time(F("endtime")));
				var mine = logs.Where(x => x.Self == u.Guid && In(x.At, b, e)).ToList();
				var s = new JsonObject { ["total"] = mine.Count, ["win"] = mine.Count(x => x.SelfScore > x.PeerScore), ["lose"] = mine.Count(x => x.SelfScore < x.PeerScore), ["tie"] = mine.Count(x => x.SelfScore == x.PeerScore) };
				return new JsonObject { ["summary"] = s };
			}
			case "getpkchallenge": case "getpkchallengecount": {
				var u = Me(); var (b, e) = (Time(F("begintime")), Time(F("endtime")));
				var list = logs.Where(x => x.Peer == u.Guid && x.Self != u.Guid && In(x.At, b, e)).OrderByDescending(x => x.At).ToList();
				if (name == "getpkchallengecount") return new JsonObject { ["count"] = list.Count };
				// Each entry is the challenger's own log (selfguid = challenger, result from their side).
				var info = new JsonObject();
				foreach (var g in list.Select(x => x.Self).Distinct().Where(users.ContainsKey)) info[g] = new JsonObject { ["info"] = InfoJson(users[g]), ["type"] = "app" };
				var arr = new JsonArray(list.Select(x => (JsonNode)new JsonObject {
					["selfguid"] = x.Self, ["peerguid"] = x.Peer, ["type"] = x.Type, ["selfscore"] = x.SelfScore, ["peerscore"] = x.PeerScore,
					["result"] = Math.Sign(x.SelfScore - x.PeerScore), ["createAt"] = x.At }).ToArray());
				return new JsonObject { ["list"] = arr, ["infomap"] = info };
			}
			case "getquestion":
				return new JsonObject { ["game"] = Game(GmidOf(F("gmid")), I("level", 1)) };
			case "getusersettings": {
				var u = Me(); string key = F("key") != "" ? F("key") : "settings";
				return new JsonObject { [key] = u.Settings.TryGetValue(key, out var s) ? s : "{}" };
			}
			case "setusersettings": {
				// Right after sign-up the client sends the new account's defaults by username, before its login answers
				// (with no token yet, or the revoked one of the user who logged out before).
				var u = !tokens.ContainsKey(F("accesstoken")) && names.TryGetValue(F("username").Trim().ToLowerInvariant(), out var ng) ? users[ng] : Me();
				if (F("data") == "") throw new Fail(5002);
				try { JsonNode.Parse(F("data")); } catch (JsonException) { throw new Fail(5002); }
				u.Settings[F("key") != "" ? F("key") : "settings"] = F("data");
				return new JsonObject();
			}
			case "getuserprop":
				return PropResult(Me());
			case "levelinfo":
				return new JsonObject { ["levels"] = new JsonArray(Enumerable.Range(0, LevelNames.Length).Select(i => (JsonNode)LevelJson(i)).ToArray()) };
			case "games":
				return new JsonObject { ["games"] = new JsonArray(GameList.Select(g => (JsonNode)GameJson(g.Id)).ToArray()) };
			case "gettrainingsuggestion": {
				var u = Me();
				int weak = Array.IndexOf(u.Prop, u.Prop.Min());
				var pick = GameList.Where(g => g.Ability == weak).Concat(GameList.Where(g => g.Ability != weak)).Take(3);
				return new JsonObject { ["timestamp"] = Now(), ["suggest"] = 1 << weak, ["list"] = new JsonArray(pick.Select(g => (JsonNode)GameJson(g.Id)).ToArray()) };
			}
			case "createshare": {
				Me();
				return new JsonObject { ["shareid"] = NewId() };
			}
			case "pkroom":
				return new JsonObject { ["pkroom"] = "room1" };
			case "checkversion": {
				bool need = LatestVersion != null && CompareVersion(F("version"), LatestVersion) < 0;
				return new JsonObject { ["needUpgrade"] = need, ["isForce"] = need && ForceUpgrade, ["version"] = LatestVersion ?? F("version") };
			}
			case "gettips":
				return new JsonObject { ["tips"] = new JsonArray("先到训练里面练练手，PK才能更得心应手哦", "每天训练一会儿，脑力稳步提升", "好友PK更有乐趣") };
			case "getsharetips": {
				var t = new JsonArray();
				foreach (var (sub, diff, text) in new[] { ("pk", -2, "遇到高人了，赶紧留念一下"), ("pk", -1, "一不留神，竟然被虐了"), ("pk", 0, "棋逢对手，不分伯仲"),
					("pk", 1, "又赢了，虽然稍稍有点儿吃力"), ("pk", 2, "轻松推倒对手，小样加油啊"), ("level", 0, "哈哈我已经到这个级别了"),
					("rank", 0, "看看谁比偶滴排名更高"), ("training", 0, "小试身手，有谁能超越") })
					t.Add(new JsonObject { ["sub"] = sub, ["diff"] = diff, ["text"] = text });
				return new JsonObject { ["tips"] = t };
			}
			case "getsurveylist": {
				var t = new JsonArray();
				string[] items = { "游戏太难了", "游戏不好玩", "找不到对手", "耗电太多", "其他原因" };
				for (int i = 0; i < items.Length; i++) t.Add(new JsonObject { ["sid"] = (i + 1).ToString(), ["text"] = items[i] });
				return new JsonObject { ["list"] = t };
			}
			case "submitsurvey":
				return new JsonObject();
			default:
				throw new Fail(3001);
			}
		}

		// Training or match data for one game: the "questions" list has the shape that the game class reads.
		public static JsonObject Game(string gmid, int level) {
			level = Math.Clamp(level, 1, LevelNames.Length);
			var r = new Random((int.TryParse(gmid, out var n) ? n : 0) * 100 + level);
			var qs = new JsonArray();
			int target = r.Next(7), type = r.Next(2);
			// Games that make their own questions get none.
			for (JsonNode q; qs.Count < 40 && (q = Question(gmid, r, level, target, type, qs.LastOrDefault())) != null;) qs.Add(q);
			return new JsonObject { ["gmid"] = gmid, ["level"] = level, ["diffv"] = D(1 + 0.1 * (level - 1)), ["questions"] = qs };
		}

		static JsonNode Question(string gmid, Random r, int level, int target, int type, JsonNode prev) {
			JsonArray A(IEnumerable<int> v) => new JsonArray(v.Select(x => (JsonNode)x).ToArray());
			int[] Shuffle(IEnumerable<int> v) => v.OrderBy(_ => r.Next()).ToArray();
			int side = 3 + (level - 1) / 4, count = Math.Min(2 + level, side * side - 1);
			JsonArray Cells() => A(Shuffle(Enumerable.Range(0, side * side)).Take(count));
			switch (gmid) {
			case "1001": case "1002": case "1003":
				return new JsonObject { ["row"] = side, ["col"] = side, ["count"] = count, ["showtime"] = 1500, ["data"] = Cells() };
			case "1004": case "1005": {	// 1004 turns in the plane only
				var axes = Enumerable.Range(0, 1 + r.Next(2)).Select(_ => gmid == "1004" ? "z" : "xyz"[r.Next(3)].ToString()).ToArray();
				return new JsonObject { ["row"] = side, ["col"] = side, ["count"] = count, ["showtime"] = 1500, ["times"] = axes.Length, ["axis"] = new JsonArray(axes.Select(x => (JsonNode)x).ToArray()),
					["rotatetime"] = 1000, ["rotate"] = A(axes.Select(x => x == "z" ? new[] { 90, -90, 180 }[r.Next(3)] : 180)), ["data"] = Cells() };
			}
			case "1006":
				while (true) {
					int[] cells = Enumerable.Range(0, side * side).Select(_ => 1 + r.Next(Math.Min(2 + level / 2, 6))).ToArray();
					var most = cells.GroupBy(c => c).OrderByDescending(g => g.Count()).ToArray();
					if (most.Length == 1 || most[0].Count() > most[1].Count()) return new JsonObject { ["row"] = side, ["col"] = side, ["max"] = most[0].Key, ["data"] = A(cells) };
				}
			case "1007":
				return prev != null && r.Next(3) == 0 ? prev.DeepClone() : r.Next(10 + 5 * level);
			case "1009": {
				int[] pos = Shuffle(Enumerable.Range(1, side * side)), val = Shuffle(Enumerable.Range(1, 10 + 10 * level));
				return new JsonObject { ["row"] = side, ["col"] = side, ["asc"] = r.Next(2), ["count"] = count,
					["data"] = new JsonArray(Enumerable.Range(0, count).Select(i => (JsonNode)new JsonObject { ["pos"] = pos[i], ["val"] = val[i] }).ToArray()) };
			}
			case "1014":
				return new JsonObject { ["color"] = r.Next(2), ["point"] = 1 + r.Next(4), ["direction"] = 1 + r.Next(4) };
			case "1017":
				return new JsonArray(Enumerable.Range(0, 2 + r.Next(2)).Select(_ => (JsonNode)new JsonObject { ["type1"] = r.Next(2), ["type2"] = r.Next(2), ["vel"] = D(3), ["waittime"] = D(1.5) }).ToArray());
			case "1020":
				return new JsonObject { ["fade"] = level > 4 && r.Next(2) == 0, ["rotate"] = level > 2 && r.Next(2) == 0, ["rotateangle"] = 60 * r.Next(-5, 6), ["dir"] = 2 * r.Next(2) - 1,
					["vel"] = 30 + 5 * level, ["fadetime"] = D(0.8), ["data"] = A(Shuffle(Enumerable.Range(0, 6)).Take(2 + r.Next(2))) };
			case "1022":
				return new JsonObject { ["type"] = 1 + r.Next(7), ["countdowntime"] = D(3) };
			case "1008": {
				int q = 1 + r.Next(3), win = r.Next(2), answer = win == 1 ? (q == 1 ? 3 : q - 1) : (q == 3 ? 1 : q + 1);
				var c = Shuffle(new[] { 1, 2, 3 });
				return new JsonObject { ["win"] = win, ["result"] = Array.IndexOf(c, answer), ["data"] = new JsonObject { ["q"] = q, ["c"] = A(c) } };
			}
			case "1010":
				while (true) {
					int a = 2 + r.Next(8), b = 2 + r.Next(8), s = r.Next(4);
					if (s == 3) a *= b;
					int?[] all = { a + b, a - b, a * b, a % b == 0 ? a / b : null };
					int c = all[s].Value;
					if (c >= 0 && all.Count(v => v == c) == 1) return new JsonObject { ["nums"] = A(new[] { a, b, c }), ["symbol"] = s };
				}
			case "1011": {
				int a = 1 + r.Next(20), b = 1 + r.Next(20), sum = a + b;
				var choices = new HashSet<int> { sum };
				while (choices.Count < 4) choices.Add(Math.Max(0, sum + r.Next(-5, 6)));
				return new JsonObject { ["data"] = new JsonObject { ["express"] = a + "+" + b, ["answer"] = sum, ["options"] = A(Shuffle(choices)) } };
			}
			case "1013": {
				int girl = r.Next(2), t = r.Next(2), i1 = r.Next(2), i2 = r.Next(2);
				return new JsonObject { ["type"] = t, ["answer"] = t == 0 ? i1 : i2, ["index1"] = i1, ["index2"] = i2, ["girlindex"] = girl, ["boyindex"] = 1 - girl };
			}
			case "1021":
				return new JsonObject { ["color"] = r.Next(2), ["dir"] = r.Next(2), ["vel"] = D(1 + r.Next(5) / 10.0) };
			case "1023": {
				var fish = new JsonArray();
				for (int i = 0, k = 3 + r.Next(3); i < k; i++) {
					bool hit = r.Next(3) == 0;
					fish.Add(new JsonObject { ["color"] = hit ? target : r.Next(7), ["type"] = hit ? type : r.Next(2) });
				}
				return new JsonObject { ["targetcolor"] = target, ["targettype"] = type, ["fishes"] = fish, ["dir"] = r.Next(2), ["move"] = r.Next(3),
					["pos"] = r.Next(5), ["vel"] = D(3 + r.Next(3)), ["waittime"] = D(1 + r.Next(3) / 2.0) };
			}
			case "1026":
				return r.Next(3).ToString() + r.Next(3);
			case "1027": {
				int unique = r.Next(6);
				var others = Enumerable.Range(0, 6).Where(s => s != unique).ToArray();
				var cells = Shuffle(new[] { unique }.Concat(Enumerable.Range(0, 24).Select(i => others[i % others.Length])));
				return new JsonArray(cells.Select((s, i) => (JsonNode)new JsonObject { ["symbol"] = s.ToString(), ["isUnique"] = s == unique, ["pos"] = i }).ToArray());
			}
			case "1028":
				return new JsonObject { ["question"] = new JsonObject { ["left"] = A(new[] { 0, 2, 4 }), ["right"] = A(new[] { 1, 3, 5 }) }, ["img"] = r.Next(6) };
			}
			return null;
		}

		static User NewUser(string username, string password) {
			counter++;
			var u = new User { Guid = NewId(), Username = username, Password = password, Code = (100000 + counter).ToString(), CreateAt = Now(), LastLogin = Now() };
			u.Info = new JsonObject {
				["nickname"] = "玩家" + (1000 + counter), ["headimguri"] = "", ["gender"] = "保密", ["age"] = "1", ["birthday"] = DateTime.Now.Year,
				["education"] = "保密", ["profession"] = "保密", ["city"] = "未知", ["province"] = "未知", ["country"] = "未知", ["mobile"] = "",
			};
			users[u.Guid] = u; names[username.ToLowerInvariant()] = u.Guid; codes[u.Code] = u.Guid;
			Send(u, "system", "欢迎加入！每天训练一会儿，和好友PK吧。", "string");
			return u;
		}

		// Profile fields from a signup or updateuserinfo form; the server keeps its own ids and times.
		static void SetInfo(User u, Dictionary<string, string> f) {
			string[] skip = { "accesstoken", "version", "username", "password", "guid", "lastLoginAt", "createAt", "updateAt" };
			foreach (var (k, v) in f) {
				if (skip.Contains(k)) continue;
				u.Info[k] = k == "birthday" && int.TryParse(v, out var y) ? y : v;
			}
		}

		static JsonObject LoginResult(User u) {
			string token = NewId();
			tokens[token] = u.Guid;
			u.LastLogin = Now();
			var j = UserJson(u);
			j["accesstoken"] = token;
			j["fresh"] = !u.Settings.ContainsKey("settings");
			return j;
		}

		static JsonObject UserJson(User u) => new JsonObject {
			["guid"] = u.Guid, ["username"] = u.Username, ["invitecode"] = u.Code, ["level"] = Level(u), ["grade"] = LevelNames[Level(u) - 1],
			["createAt"] = u.CreateAt, ["info"] = InfoJson(u),
		};

		static JsonObject InfoJson(User u) {
			var i = (JsonObject)u.Info.DeepClone();
			i["lastLoginAt"] = u.LastLogin;
			return i;
		}

		// A user as shown in searches, friend and rank lists.
		static JsonObject Brief(User u) => new JsonObject { ["guid"] = u.Guid, ["level"] = Level(u), ["grade"] = LevelNames[Level(u) - 1], ["prop"] = PropJson(u), ["info"] = InfoJson(u) };

		static JsonObject PropJson(User u) {
			var p = new JsonObject { ["exp"] = u.Exp, ["bpi"] = Bpi(u) };
			for (int i = 0; i < Abilities.Length; i++) p[Abilities[i]] = u.Prop[i];
			return p;
		}

		static JsonObject PropResult(User u) {
			var recent = new JsonArray();
			for (int d = 0; d < 7; d++) {
				string date = DateTime.Now.Date.AddDays(-d).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
				var gain = u.Days.TryGetValue(date, out var g) ? g : new int[7];
				var p = new JsonObject { ["exp"] = gain[0] };
				for (int i = 0; i < Abilities.Length; i++) p[Abilities[i]] = 200 + gain[i + 1];
				recent.Add(new JsonObject { ["date"] = date, ["prop"] = p });
			}
			int level = Level(u);
			return new JsonObject { ["guid"] = u.Guid, ["level"] = level, ["lid"] = level, ["grade"] = LevelNames[level - 1], ["prop"] = PropJson(u), ["recent"] = recent };
		}

		static JsonObject LevelJson(int i) {
			var bar = new JsonObject();
			foreach (var a in Abilities) bar[a] = 200 + 60 * i;
			return new JsonObject { ["lid"] = i + 1, ["name"] = LevelNames[i], ["exp"] = LevelExp[i], ["bar"] = bar };
		}

		internal static JsonObject GameJson(string gmid) {
			var g = GameList.First(x => x.Id == gmid);
			return new JsonObject { ["gmid"] = g.Id, ["name"] = g.Name, ["type"] = 1 << g.Ability, ["rules"] = new JsonObject { ["correct"] = g.Correct, ["wrong"] = g.Wrong } };
		}

		// Level 1..8: the level table has two entries more, since the client reads levels[level + 1].
		static int Level(User u) {
			int l = 1;
			for (int i = 1; i < LevelExp.Length; i++) if (u.Exp >= LevelExp[i]) l = i + 1;
			return Math.Min(l, LevelExp.Length - 2);
		}

		static int Bpi(User u) => u.Prop.Sum() / u.Prop.Length;

		static List<User> Ranked() => users.Values.OrderByDescending(Bpi).ThenByDescending(u => u.Exp).ThenBy(u => u.CreateAt).ThenBy(u => u.Guid).ToList();

		// An uploaded score raises experience and the game's ability, and today's entry of the 7-day history.
		static void Gain(User u, string gmid, int score) {
			int exp = score / 10, ab = score / 20, k = GameList.Where(g => g.Id == gmid).Select(g => g.Ability).DefaultIfEmpty(-1).First();
			string today = DateTime.Now.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
			if (!u.Days.TryGetValue(today, out var d)) u.Days[today] = d = new int[7];
			u.Exp += exp; d[0] += exp;
			if (k >= 0) { u.Prop[k] += ab; d[k + 1] += ab; }
		}

		static void Send(User to, string type, string message, string format = "json") =>
			to.Inbox.Add(new JsonObject { ["_id"] = NewId(), ["type"] = type, ["format"] = format, ["message"] = message, ["status"] = 0, ["createAt"] = Now() });

		static string UserMessage(User from, string content, string pktoken) {
			var ext = new JsonObject { ["guid"] = from.Guid, ["info"] = InfoJson(from) };
			if (pktoken != null) ext["pktoken"] = pktoken;
			return new JsonObject { ["content"] = content, ["ext"] = ext }.ToJsonString(opts);
		}

		static string Nick(User u) => u.Info["nickname"]?.ToString() ?? "";

		// The statistics page may send a game's name instead of its id.
		static string GmidOf(string s) => GameList.Where(g => g.Name == s).Select(g => g.Id).DefaultIfEmpty(s.Trim()).First();

		static string Str(JsonNode n) => n is JsonValue v && v.TryGetValue(out string s) ? s : n?.ToJsonString() ?? "";

		static double Num(JsonNode n) => n is JsonValue v && (v.TryGetValue(out double d) || double.TryParse(Str(n), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) ? d : 0;

		// A number that keeps its decimal point in the JSON text, as the client's (double) casts need.
		static JsonNode D(double v) => JsonValue.Create((decimal)Math.Round(v, 2) + 0.0m);

		// begintime/endtime in milliseconds (seconds are accepted too); null when absent.
		static long? Time(string s) => long.TryParse(s, out var t) ? (t < 100000000000L ? t * 1000 : t) : null;

		static bool In(long at, long? b, long? e) => (b == null || at >= b) && (e == null || at <= e + 1000);

		static int CompareVersion(string a, string b) {
			int[] P(string s) => (s ?? "").Split('.').Select(x => int.TryParse(new string(x.TakeWhile(char.IsDigit).ToArray()), out var n) ? n : 0).ToArray();
			int[] x = P(a), y = P(b);
			for (int i = 0; i < Math.Max(x.Length, y.Length); i++) {
				int c = (i < x.Length ? x[i] : 0).CompareTo(i < y.Length ? y[i] : 0);
				if (c != 0) return c;
			}
			return 0;
		}

		static long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

		static string NewId() => System.Guid.NewGuid().ToString("N");
	}
}
