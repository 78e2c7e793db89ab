/*
 * Connects a realtime server link to game code. Raw server strings arrive through rtController's
 * onServerMessage listener, are parsed as JSON, wrapped in typed GameMessage subclasses and
 * queued. Update takes one queued message per frame and fires the matching UnityEvent, so
 * listeners run inside Unity's frame loop. Outgoing traffic goes through the send helpers, which
 * build a message, fill its data and compose it into {"type","data"} JSON. Listeners are attached
 * in Awake, so rtController must be assigned before then.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine.Events;

public class GameMessageHandler : MonoBehaviour {
    public RealtimeDataController rtController;
    /// <summary>
    /// Ticks of the last ping sent; it starts at 0, so the first Update sends a ping at once.
    /// </summary>
    private long tickstamp;

    /// <summary>
    /// Filled by onServerMessage and drained by Update, one message per frame.
    /// </summary>
    private Queue<GameMessage> q = new Queue<GameMessage>();

    //some events to invoke on message 
    [SerializeField]
    public GameMessageEvent onMatched = new GameMessageEvent();
    [SerializeField]
    public GameMessageEvent onGames = new GameMessageEvent();
    [SerializeField]
    public GameMessageEvent onResult = new GameMessageEvent();
    [SerializeField]
    public GameMessageEvent onGameData = new GameMessageEvent();
    [SerializeField]
    public GameMessageEvent onTimeSync = new GameMessageEvent();

    /// <summary>
    /// Without an rtController nothing is received, and send does nothing.
    /// </summary>
    private void Awake() {
        if (rtController != null) {
            rtController.onServerConnected.AddListener(onServerConnected);
            rtController.onServerDisconnected.AddListener(onServerDisconnected);
            rtController.onServerMessage.AddListener(onServerMessage);
        }
    }

    private void Update() {
        // 8 seconds is 80,000,000 ticks of 100 ns, so a ping goes out at most once per eight
        // seconds.
        if ((System.DateTime.Now.Ticks - tickstamp) > System.TimeSpan.FromSeconds(8).Ticks) {
            tickstamp = System.DateTime.Now.Ticks;
            sendPing(tickstamp);
        }

        // Only one message is handled per frame, so a burst of five messages takes five frames to
        // deliver.
        if (q.Count == 0)
            return;

        GameMessage gm = q.Dequeue();
        // Types not listed here are dequeued without firing any event.
        switch (gm.type) {
            case "matched":
                onMatched.Invoke(gm);
                break;
            case "games":
                onGames.Invoke(gm);
                break;
            case "result":
                onResult.Invoke(gm);
                break;
            case "gamedata":
                onGameData.Invoke(gm);
                break;
            case "timesync":
                onTimeSync.Invoke(gm);
                break;
        }
    }

    /// <summary>
    /// compose turns the message into the JSON string that is actually sent.
    /// </summary>
    public void send(GameMessage message) {
        if (rtController != null)
            rtController.send(message.compose());
    }

    public void sendPing(long tick) {
        PingMessage mp = new PingMessage(tick);
        this.send(mp);
    }

    /// <summary>
    /// addData runs before addPlayerID because addData replaces data; the playerid then lands in
    /// the caller's JsonData object d.
    /// </summary>
    public void sendPK(string playerid, JsonData d) { PKMessage mp = new PKMessage(); mp.addData(d); mp.addPlayerID(playerid); this.send(mp); }

    public void sendFindGame(string playerid) {
        FindGameMessage mp = new FindGameMessage();
        mp.addPlayerID(playerid);
        this.send(mp);
    }

    public void sendArbitrate(string playerid, JsonData d) {
        ArbitrateMessage mp = new ArbitrateMessage();
        mp.addData(d);
        mp.addPlayerID(playerid);
        this.send(mp);
    }


    public void sendGameData(string playerid, JsonData d) {
        GameDataMessage mp = new GameDataMessage();
        mp.addData(d);
        mp.addPlayerID(playerid);
        this.send(mp);
    }

    /// <summary>
    /// Unlike the other helpers it adds no playerid.
    /// </summary>
    public void sendTimeSync(JsonData d)
    {
        TimeSyncMessage mp = new TimeSyncMessage();
        mp.addData(d);
        this.send(mp);
    }

    private void onServerConnected() {
        Utils.debug("#server connected");
    }

    private void onServerDisconnected() {
        Utils.debug("#server disconnected");
    }

    private static Dictionary<string, int> my;
    private static Dictionary<string, int> mz;


    private void onServerMessage(string message) {
        Utils.print(LogLevel.DEBUG, "onServerMessage: {0}", message);

        // Strings of two characters or fewer, such as an empty object "{}", are skipped before
        // parsing.
        if (message.Length <= 2)
            return;

        JsonData gm = JsonMapper.ToObject(message);

        // Lowercasing lets "Matched" and "matched" reach the same case.
        string type = ((string)gm["type"]).ToLower();
        switch (type) {
            case "matched":
                MatchedMessage m = new MatchedMessage();
                m.addData(gm["data"]);
                q.Enqueue(m);

                break;

            case "games":
                GamesOptMessage gopm = new GamesOptMessage();
                gopm.addData(gm["data"]);
                q.Enqueue(gopm);
                break;

            case "result":
                ResultMessage rm = new ResultMessage();
                rm.addData(gm["data"]);
                q.Enqueue(rm);
                break;

            case "gamedata":
                {

                    GameDataMessage gdm = new GameDataMessage();
                    gdm.addData(gm["data"]);
                    q.Enqueue(gdm);
                    break;
                }

            case "ack":
                AckMessage am = new AckMessage();
                am.addData(gm["data"]);
                q.Enqueue(am);
                break;
            case "info":
                {

                    // An info message is wrapped as a GameDataMessage, whose type is "gamedata",
                    // so Update delivers it through onGameData.
                    GameDataMessage gdm = new GameDataMessage();
                    gdm.addData(gm["data"]);
                    q.Enqueue(gdm);
                    break;
                }
            // The pong echoes the tick sent by sendPing; if it is 15,000,000 ticks older than now,
            // 1.5 seconds is logged as the round-trip time.
            case "pong":
                Utils.print
                (
                    LogLevel.DEBUG,
                    ">>>>>>>" + TimeSpan.FromTicks(DateTime.Now.Ticks - (long)gm["data"]["tick"]).TotalSeconds
                );
                break;
            
           
            case "timesync":
                TimeSyncMessage tm = new TimeSyncMessage();
                tm.addData(gm["data"]);
                q.Enqueue(tm);
                break;

        }

    }

    //---------------------------- event classes

    [System.Serializable]
    public class GameMessageEvent : UnityEvent<GameMessage> { }

    //---------------------------- message classes

    //for sending json message to server
    public class GameMessage {
        public string type = string.Empty;
        public JsonData data = new JsonData();

        public GameMessage() {
        }

        /// <summary>
        /// Wraps type and data into one object, for example {"type":"ping","data":{"tick":...}}.
        /// </summary>
        public string compose() {
            JsonData gm = new JsonData();
            gm["type"] = this.type;
            gm["data"] = this.data;
            return gm.ToJson();
        }

        //sample
        //{
        //	"playerid": "123123",
        //	"score" : 123
        //}
        public void addData(JsonData d) {
            // Replaces the whole data object rather than merging, so any keys added earlier are
            // lost.
            this.data = d;
        }

        public string getDataString() {
            return this.data.ToJson();
        }

        public void addPlayerID(string playerid) {
            this.data["playerid"] = playerid;
        }

        public string getPlayerID() {
            return (string)this.data["playerid"];
        }
    }

    public class AckMessage : GameMessage {
        public AckMessage() {
            this.type = "ack";
        }

        /// <summary>
        /// True only when the error string has a non-whitespace character; "  " counts as no error.
        /// </summary>
        public bool isErr() {
            string err = (string)this.data["error"];
            if (err.Trim().Length > 0)
                return true;
            return false;
        }

        public string getErrorInfo() {
            return (string)this.data["error"];
        }
    }

    public class PingMessage : GameMessage {
        public PingMessage(long tick) {
            this.type = "ping";
            // sendPing passes the send time here so the pong reply can be timed.
            this.data["tick"] = tick;
        }
    }

    public class PKMessage : GameMessage {
        public PKMessage() {
            this.type = "pk";
        }
    }

    public class MatchedMessage : GameMessage {
        public MatchedMessage()
            : base() {
            this.type = "matched";
        }
    }

    public class FindGameMessage : GameMessage {
        public FindGameMessage()
            : base() {
            this.type = "findgames";
        }
    }
    public class GamesOptMessage : GameMessage {
        public GamesOptMessage()
            : base() {
            this.type = "games";
        }
    }

    public class ArbitrateMessage : GameMessage {
        public ArbitrateMessage()
            : base() {
            this.type = "arbitrate";
        }
    }

    public class ResultMessage : GameMessage {
        public ResultMessage()
            : base() {
            this.type = "result";
        }
    }


    public class GameDataMessage : GameMessage {
        public GameDataMessage() : base() {
            // The receiving side also uses this class for "info" messages.
            this.type = "gamedata";
        }
    }


    public class TimeSyncMessage : GameMessage
    {
        public TimeSyncMessage() : base()
        {
            this.type = "timesync";
        }
    }


}
