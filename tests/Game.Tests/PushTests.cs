/*
 * Tests how pushes reach the app and how the app reacts. Push has the logged-in client send a
 * notify to a user's guid and waits until the server has counted that request. Deliver then hands
 * each queued push for that guid to the persistent "DonotDestroy" object through SendMessage,
 * naming the callback to run, and empties the queue. A "recvMessage" delivery shows a notification
 * popup and the home page stays open. A "receivePush" delivery opens the message page, even when
 * it arrives right after a restart. Further tests cover the reminder scheduled on pause and the
 * avatar pickers.
 */
using GameServer;
using LitJson;
using UnityEngine;
using Xunit;

public class PushTests : SceneTest {

	/// <summary>The push service hands the device what notify sent, as MiPush calls the managers object.</summary>
	static void Deliver(string guid, string method) {
		foreach (var push in Api.Pushes[guid]) {
			JsonData msg = new JsonData();
			msg["messageId"] = "m" + push.GetHashCode();
			msg["content"] = push["payload"];
			GameObject.Find("DonotDestroy").SendMessage(method, msg.ToJson());
		}
		// The queue is cleared after the loop rather than inside it, so the list being enumerated
		// never changes; a later Deliver for the same guid sends only newer pushes.
		Api.Pushes[guid].Clear();
	}

	static void Push(string guid, int code) {
		JsonData payload = new JsonData();
		payload["code"] = code;
		// Counting the notify requests beforehand makes the wait below end on this call's request,
		// not on an earlier one.
		int sent = Api.Received("notify").Count;
		LoginManager.GetInstance().Push(guid, "好友请求", "ann 请求添加您为好友", payload);
		Assert.True(PlayerLoop.RunUntil(() => Api.Received("notify").Count > sent));
	}

	[Fact]
	public void APushFromAnotherUserPopsUpInTheForegroundAndOpensTheInboxFromTheBackground() {
		Launch();
		SignUp("bob@example.com");
		string bob = LoginManager.GetInstance().user.guid;
		LoginManager.GetInstance().Logout();
		PlayerLoop.RunUntil(() => !LoginManager.GetInstance().LoginState);
		SignUp("ann@example.com");
		Assert.NotEqual("设置失败", PopupManager.GetInstance().noreply.messagetext.text);	// the new account's default settings are kept
		Push(bob, 1);
		Push(bob, 1);
		Deliver(bob, "recvMessage");
		PW_Notification shown = Popup<PW_Notification>();
		Assert.Equal("收到一条好友请求", shown.messagetext.text);
		Assert.Equal("HomePage", sm.curscenename);
		// Code 3 is delivered through the receivePush callback, which switches the scene instead
		// of showing a popup.
		Push(bob, 3);
		Deliver(bob, "receivePush");
		Assert.Equal("MessagePage", sm.curscenename);
	}

	[Fact]
	public void APushThatStartedTheAppOpensTheInboxOnceTheMenuHasLoaded() {
		Launch();
		SignUp("ann@example.com");
		string ann = LoginManager.GetInstance().user.guid;
		Push(ann, 2);
		Restart();
		Deliver(ann, "receivePush");
		// The wait gets a larger limit of 30, since the menu has to finish loading after the
		// restart.
		Assert.True(PlayerLoop.RunUntil(() => sm.curscenename == "MessagePage", 30));
		Assert.Equal("MainPage", Application.loadedLevelName);
	}

	[Fact]
	public void GoingToTheBackgroundSchedulesTheComeBackReminderAndReturningCancelsIt() {
		Launch();
		PlayerLoop.Pause(true);
		// The reminder is stored under key 1; 259200 = 3 × 86400.
		Assert.Equal(259200, LocalNotification.Notifications[1].delay);
		PlayerLoop.Pause(false);
		Assert.False(LocalNotification.Notifications.ContainsKey(1));
	}

	[Fact]
	public void TheAvatarComesFromTheCameraOrTheAlbumPicker() {
		string log = string.Empty;
		// Each log line is collected so the asserts below can check which platform class and
		// method each picker call names.
		PlayerLoop.OnLog += line => log += line + "\n";
		TakeHeadImageAndroidUtils.takeFromCamera();
		TakeHeadImageAndroidUtils.takeFromAlbum();
		Assert.Contains(".TakeHeadImageUtils.takeFromCamera", log);
		Assert.Contains(".TakeHeadImageUtils.takeFromAlbum", log);
	}
}
