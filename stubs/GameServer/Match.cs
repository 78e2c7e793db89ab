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

		// gmid, name, game type (ability) of the offered games; the classes that load these ids are in the comments.
		static readonly (string id, string name, int type)[] catalog = {
			("1011", "Easy Calculate", 3), ("1010", "Arithmetic", 3), ("1008", "Rock Paper Scissors", 5),	// EasyCalculate, Arithmetic, RPSTask
			("1027", "Unique Symbols", 6), ("1026", "One Back", 2), ("1013", "Happy Glasses", 1),			// UniqueSymbols, OneBack, HappyGlasses
			("1021", "Shoot Arrow", 4), ("1023", "Count Fish", 6), ("1033", "Flip Card", 2) };				// ShootArrow, CountFish, FlipCard

		class Player {
			public WebSocket Ws;
			public readonly Channel<string> Out = Channel.CreateUnbounded<string>();
			public string Id = "", Token = "", Target = "";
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
				case "timesync": if (peer != null) Send(peer, "timesync", data); break;
				}
			}
		}

		// A token without a target is a friend PK (inviter and invitee alike): the two holders of one token are paired.
		// Anything else is a random match, a challenge from the rank or challenger list too (a fresh token plus a
		// target id: nobody else holds that token, and the target is not told).
		static void Join(Player p, JsonNode data) {
			if (p.Room != null || !(data is JsonObject o)) return;
			Drop(p);
			p.Info = o.DeepClone();
			JsonObject info = p.Info["playerinfo"] as JsonObject;
			if (info == null) p.Info["playerinfo"] = info = new JsonObject();
			foreach (string k in new[] { "nickname", "province", "country", "headimguri" }) if (info[k] == null) info[k] = "";
			if (!(p.Info["playerext"] is JsonObject)) p.Info["playerext"] = new JsonObject();
			p.Id = Str(o["playerid"]);
			p.Token = Str(o["pktoken"]);
			p.Target = Str(o["targetid"]);
			Player q;
			if (p.Token != "" && p.Target == "") {
				if (!invited.Remove(p.Token, out q)) { invited[p.Token] = p; return; }
			} else {
				q = waiting.FirstOrDefault();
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

		// The client sends only the pick ({"choose":{"gmid":...},"playerid":...}); the gmid tells the round, as each
		// round offers its own three games. The pick goes to the peer as gamedata "arbitrate".
		static void Pick(Player p, Room r, Player peer, JsonNode data) {
			string gmid = Str(data?["choose"]?["gmid"]);
			int index = r.Games.Select(g => Str(g["gmid"])).ToList().IndexOf(gmid);
			if (index < 0) return;
			if (peer != null) Send(peer, "gamedata", new JsonObject { ["type"] = "arbitrate", ["playerid"] = p.Id, ["data"] = data.DeepClone() });
			Round rd = r.Rounds[index / 3];
			if (rd.Done) return;
			if (rd.Pick[0] == null && rd.Pick[1] == null) rd.First = DateTime.UtcNow;
			rd.Pick[r.Side(p)] = gmid;
			Decide(r, index / 3, false);
		}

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
			int index = r.Games.Select(g => Str(g["gmid"])).ToList().IndexOf(gmid);
			JsonObject result = new JsonObject {
				["gmid"] = gmid, ["index"] = index % 3 + 1, ["level"] = 1, ["diffv"] = JsonNode.Parse("1.0"), ["avg"] = 0,
				["questions"] = Questions(gmid) };
			for (int s = 0; s < 2; s++) if (!r.Gone[s] && r.P[s].Room == r) Send(r.P[s], "result", result);
		}

		static JsonArray NewGames() {
			JsonArray games = new JsonArray();
			foreach (var g in catalog.OrderBy(g => Random.Shared.Next()))
				games.Add(new JsonObject { ["gmid"] = g.id, ["name"] = g.name, ["type"] = g.type, ["version"] = 1,
					["rules"] = new JsonObject { ["correct"] = 10, ["wrong"] = -5 } });
			return games;
		}

		static int R(int max) { return Random.Shared.Next(max); }
		static JsonArray Arr(IEnumerable<int> xs) { return new JsonArray(xs.Select(x => (JsonNode)x).ToArray()); }
		static JsonArray Many(int n, Func<JsonNode> make) { return new JsonArray(Enumerable.Range(0, n).Select(i => make()).ToArray()); }

		// Questions in the shape each game reads from GameController.result in a PK; FlipCard makes its own.
		static JsonArray Questions(string gmid) {
			switch (gmid) {
			case "1011": return Many(40, () => {	// EasyCalculate: tap the option equal to the sum
				int a = 1 + R(9), b = 1 + R(9), sum = a + b;
				List<int> opts = new List<int> { sum };
				while (opts.Count < 4) { int x = Math.Max(1, sum + R(9) - 4); if (!opts.Contains(x)) opts.Add(x); }
				return new JsonObject { ["data"] = new JsonObject { ["express"] = a + "+" + b, ["answer"] = sum, ["options"] = Arr(opts.OrderBy(x => R(100))) } };
			});
			case "1010": return Many(40, () => {	// Arithmetic: symbol 0..3 = + - × ÷, the one operator that makes a ? b = c
				while (true) {
					int a = 1 + R(9), b = 1 + R(9);
					int[] c = { a + b, a - b, a * b, a % b == 0 ? a / b : int.MinValue };
					int s = R(4);
					if (c[s] >= 0 && c.Count(x => x == c[s]) == 1) return new JsonObject { ["nums"] = Arr(new[] { a, b, c[s] }), ["symbol"] = s };
				}
			});
			case "1008": return Many(40, () => {	// RPSTask: hands 1..3, where h beats h % 3 + 1; win 1 = pick the beating hand, 0 = the losing one
				int q = 1 + R(3), win = R(2), answer = win == 1 ? (q + 1) % 3 + 1 : q % 3 + 1;
				int[] c = new[] { 1, 2, 3 }.OrderBy(x => R(100)).ToArray();
				return new JsonObject { ["win"] = win, ["result"] = Array.IndexOf(c, answer), ["data"] = new JsonObject { ["q"] = q, ["c"] = Arr(c) } };
			});
			case "1027": return Many(30, () => {	// UniqueSymbols: four pairs and one unique symbol on the 5x5 grid (pos 0..24)
				int[] sym = Enumerable.Range(0, 10).OrderBy(x => R(100)).Take(5).ToArray();
				int[] pos = Enumerable.Range(0, 25).OrderBy(x => R(100)).Take(9).ToArray();
				return new JsonArray(pos.Select((at, i) => (JsonNode)new JsonObject {
					["symbol"] = sym[(i + 1) / 2].ToString(), ["isUnique"] = i == 0, ["pos"] = at }).ToArray());
			});
			case "1026": {	// OneBack: image ids of two digits; same, one digit shared, or none shared with the previous
				JsonArray list = new JsonArray();
				int x = R(3), y = R(3);
				for (int i = 0; i < 40; i++) {
					int k = R(3);
					if (k == 1) { if (R(2) == 0) x = (x + 1 + R(2)) % 3; else y = (y + 1 + R(2)) % 3; }
					if (k == 2) { x = (x + 1 + R(2)) % 3; y = (y + 1 + R(2)) % 3; }
					list.Add("" + x + y);
				}
				return list;
			}
			case "1013": return Many(40, () => {	// HappyGlasses: type 0 asks about the girl (index1), 1 about the boy (index2); answer 0/1 = button
				int type = R(2), i1 = R(2), i2 = R(2), g = R(2);
				return new JsonObject { ["type"] = type, ["answer"] = type == 0 ? i1 : i2, ["index1"] = i1, ["index2"] = i2, ["girlindex"] = g, ["boyindex"] = 1 - g };
			});
			case "1021": return Many(40, () => new JsonObject { ["color"] = R(2), ["dir"] = R(2), ["vel"] = 1.5 });	// ShootArrow
			case "1023": {	// CountFish: groups of fish; the first group's target colour and type hold for the round
				int tc = R(7), tt = R(7);
				return Many(14, () => new JsonObject {
					["targetcolor"] = tc, ["targettype"] = tt, ["dir"] = R(2), ["move"] = R(3), ["pos"] = R(5), ["vel"] = 4.5, ["waittime"] = 1.5,
					["fishes"] = Many(1 + R(3), () => R(2) == 0 ? new JsonObject { ["color"] = tc, ["type"] = tt } : new JsonObject { ["color"] = R(7), ["type"] = R(7) }) });
			}
			default: return new JsonArray();
			}
		}
	}
}
