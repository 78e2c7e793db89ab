// Server stand-in: the match server. Pairs two players (at random, or by the friend PK token) and answers and
// relays the match messages, each {"type": ..., "data": {...}} as GameMessageHandler composes and parses them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace GameServer {
	public static class Match {
		// How long after a round's first pick the game is decided (once both players have picked), so that a tap
		// during the client's 5 s roll can still change the pick. Tests that run the roll faster may set it to zero.
		public static TimeSpan PickWindow = TimeSpan.FromSeconds(2);

		static readonly object gate = new object();
		static readonly HashSet<Player> live = new HashSet<Player>();
		static readonly List<Player> waiting = new List<Player>();
		static readonly Dictionary<string, Player> invited = new Dictionary<string, Player>();
		static readonly JsonSerializerOptions json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		// The games a match offers, three different ones a round: by default every game that the API stand-in makes
		// questions for, as a game in a match reads its questions from the result (tests may narrow the list).
		public static List<string> Games = Playable();

		static List<string> Playable() {
			return Api.GameList.Select(g => g.Id).Where(id => ((JsonArray)Api.Game(id, 1)["questions"]).Count > 0).ToList();
		}

		class Player {
			public WebSocket Ws;
			public readonly Channel<string> Out = Channel.CreateUnbounded<string>();
			public string Id = "", Token = "", Target = "";
			public int Round;	// the player's round (0..2): one more after each "timesync" it sends
			public JsonNode Info;
			public Room Room;
		}

		class Round { public string[] Pick = new string[2]; public DateTime First; public bool Scheduled, Done; }

		class Room {
			public Player[] P = new Player[2];
			public bool[] Gone = new bool[2];
			public JsonArray Games;
			public Round[] Rounds = { new Round(), new Round(), new Round() };
			public int Side(Player p) { return P[0] == p ? 0 : 1; }
		}

		// Drops all waiting players and rooms; connections stay open, unpaired, until they send "pk" again or close.
		public static void Reset() {
			lock (gate) {
				foreach (Player p in live) p.Room = null;
				waiting.Clear();
				invited.Clear();
				Games = Playable();
				PickWindow = TimeSpan.FromSeconds(2);
			}
		}

		public static async Task Accept(WebSocket ws, string path) {
			Player p = new Player { Ws = ws };
			lock (gate) live.Add(p);
			Task pump = Pump(p);
			try {
				string text;
				while ((text = await Receive(ws)) != null) Handle(p, text);
			} catch (WebSocketException) {
			} catch (OperationCanceledException) {
			} finally {
				Leave(p);
				p.Out.Writer.TryComplete();
				await pump;
				try {
					if (ws.State == WebSocketState.Open || ws.State == WebSocketState.CloseReceived)
						await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
				} catch (Exception) { }
			}
		}

		static async Task<string> Receive(WebSocket ws) {
			byte[] buf = new byte[8192];
			using MemoryStream ms = new MemoryStream();
			while (true) {
				WebSocketReceiveResult r = await ws.ReceiveAsync(buf, CancellationToken.None);
				if (r.MessageType == WebSocketMessageType.Close) return null;
				ms.Write(buf, 0, r.Count);
				if (r.EndOfMessage) return Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		static async Task Pump(Player p) {
			await foreach (string m in p.Out.Reader.ReadAllAsync()) {
				try { await p.Ws.SendAsync(Encoding.UTF8.GetBytes(m), WebSocketMessageType.Text, true, CancellationToken.None); } catch (Exception) { }
			}
		}

		static void Send(Player p, string type, JsonNode data) {
			p.Out.Writer.TryWrite("{\"type\":\"" + type + "\",\"data\":" + (data == null ? "{}" : data.ToJsonString(json)) + "}");
		}

		static string Str(JsonNode n) {
			return n is JsonValue v && v.TryGetValue(out string s) ? s : n?.ToJsonString() ?? "";
		}

		static void Handle(Player p, string text) {
			JsonNode msg;
			try { msg = JsonNode.Parse(text); } catch (JsonException) { return; }
			JsonNode data = msg?["data"];
			lock (gate) {
				Room r = p.Room;
				Player peer = r == null || r.Gone[1 - r.Side(p)] ? null : r.P[1 - r.Side(p)];
				switch (Str(msg?["type"]).ToLowerInvariant()) {
				case "ping": Send(p, "pong", data); break;
				case "pk": Join(p, data); break;
				case "findgames": if (r != null) Send(p, "games", new JsonObject { ["games"] = r.Games.DeepClone() }); break;
				case "arbitrate": if (r != null) Pick(p, r, peer, data); break;
				case "gamedata": if (peer != null) Send(peer, "gamedata", data); break;
				case "timesync": p.Round++; if (peer != null) Send(peer, "timesync", data); break;
				}
			}
		}

		// A token without a target is a friend PK (inviter and invitee alike): the two holders of one token are paired.
		// Anything else waits for a match: a challenge from the rank or challenger list (a fresh token plus a target id;
		// the target is not told) only with its target, a random one with anyone but another player's challenger (its own first).
		static void Join(Player p, JsonNode data) {
			if (p.Room != null || !(data is JsonObject o)) return;
			Drop(p);
			p.Info = o.DeepClone();
			JsonObject info = p.Info["playerinfo"] as JsonObject;
			if (info == null) p.Info["playerinfo"] = info = new JsonObject();
			foreach (string k in new[] { "nickname", "province", "country", "headimguri" }) if (info[k] == null) info[k] = "";
			if (!(p.Info["playerext"] is JsonObject)) p.Info["playerext"] = new JsonObject();
			p.Id = Str(o["playerid"]);
			p.Round = 0;
			p.Token = Str(o["pktoken"]);
			p.Target = Str(o["targetid"]);
			Player q;
			if (p.Token != "" && p.Target == "") {
				if (!invited.Remove(p.Token, out q)) { invited[p.Token] = p; return; }
			} else {
				q = waiting.Where(w => (p.Target == "" || p.Target == w.Id) && (w.Target == "" || w.Target == p.Id)).OrderBy(w => w.Target == "").FirstOrDefault();
				if (q == null) { waiting.Add(p); return; }
				waiting.Remove(q);
			}
			Room r = new Room { Games = NewGames() };
			r.P[0] = q;
			r.P[1] = p;
			q.Room = p.Room = r;
			Send(q, "matched", p.Info);
			Send(p, "matched", q.Info);
		}

		static void Drop(Player p) {
			waiting.Remove(p);
			if (invited.TryGetValue(p.Token, out Player w) && w == p) invited.Remove(p.Token);
		}

		static void Leave(Player p) {
			lock (gate) {
				live.Remove(p);
				Drop(p);
				Room r = p.Room;
				if (r == null) return;
				p.Room = null;
				int s = r.Side(p);
				r.Gone[s] = true;
				if (r.Gone[1 - s]) return;
				Send(r.P[1 - s], "gamedata", new JsonObject { ["code"] = 1 });
				for (int i = 0; i < 3; i++) Decide(r, i, false);
			}
		}

		// The client sends only the pick ({"choose":{"gmid":...},"playerid":...}), for the player's round (a game may come
		// again in a later round). The pick goes to the peer as gamedata "arbitrate".
		static void Pick(Player p, Room r, Player peer, JsonNode data) {
			string gmid = Str(data?["choose"]?["gmid"]);
			if (p.Round > 2 || !Offer(r, p.Round).Contains(gmid)) return;
			if (peer != null) Send(peer, "gamedata", new JsonObject { ["type"] = "arbitrate", ["playerid"] = p.Id, ["data"] = data.DeepClone() });
			Round rd = r.Rounds[p.Round];
			if (rd.Done) return;
			if (rd.Pick[0] == null && rd.Pick[1] == null) rd.First = DateTime.UtcNow;
			rd.Pick[r.Side(p)] = gmid;
			Decide(r, p.Round, false);
		}

		static List<string> Offer(Room r, int round) { return r.Games.Skip(3 * round).Take(3).Select(g => Str(g["gmid"])).ToList(); }

		// Decides a round once both players (or the one still connected) have picked and the window has passed:
		// the common pick, else one of the two at random. Both get the same "result".
		static void Decide(Room r, int round, bool due) {
			Round rd = r.Rounds[round];
			if (rd.Done || (rd.Scheduled && !due)) return;
			string[] picks = Enumerable.Range(0, 2).Where(s => !r.Gone[s]).Select(s => rd.Pick[s]).ToArray();
			if (picks.Length == 0 || picks.Any(x => x == null)) return;
			TimeSpan wait = rd.First + PickWindow - DateTime.UtcNow;
			if (wait > TimeSpan.Zero) {
				rd.Scheduled = true;
				Task.Delay(wait).ContinueWith(t => { lock (gate) Decide(r, round, true); });
				return;
			}
			rd.Done = true;
			string gmid = picks[Random.Shared.Next(picks.Length)];
			// The questions, level and diffv of the API stand-in's question maker, at the lower of the two players' levels.
			JsonObject result = Api.Game(gmid, r.P.Min(p => int.TryParse(Str(p.Info["playerext"]["level"]), out int l) ? l : 1));
			result["index"] = Offer(r, round).IndexOf(gmid) + 1;
			result["avg"] = 0;
			for (int s = 0; s < 2; s++) if (!r.Gone[s] && r.P[s].Room == r) Send(r.P[s], "result", result);
		}

		// Nine games, three a round, from the list shuffled (a short list comes round again).
		static JsonArray NewGames() {
			List<string> ids = Games.OrderBy(g => Random.Shared.Next()).ToList();
			return new JsonArray(Enumerable.Range(0, 9).Select(i => {
				JsonObject g = Api.GameJson(ids[i % ids.Count]);
				g["version"] = 1;
				return (JsonNode)g;
			}).ToArray());
		}
	}
}
