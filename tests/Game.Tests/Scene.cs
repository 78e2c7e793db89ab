// Test helpers: a fresh engine state per test and builders for the objects a scene or prefab holds.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest : IDisposable {
	static SceneTest() { GameServer.ServerHost.Start(); }

	protected SceneTest() {
		GameServer.Api.Reset();
		GameServer.Match.Reset();
		PlayerLoop.Reset();
		PlayerLoop.TimeFactor = 10f;
		PlayerLoop.FrameSleep = 1;
		UnityEngine.Random.InitState(7);
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Application.persistentDataPath = dir;
	}

	public virtual void Dispose() { PlayerLoop.Reset(); }

	protected static LoginManager lm { get { return LoginManager.GetInstance(); } }
	protected static SceneManager sm { get { return SceneManager.GetInstance(); } }

	/// <summary>The program's start: the first scene, built by the start example, for a few frames.</summary>
	protected static void Launch() {
		StartScene.RegisterLevels();
		Application.LoadLevel(StartScene.FirstLevel);
		PlayerLoop.RunFrames(3);
	}

	/// <summary>The program started again: every object gone, the saved data kept.</summary>
	protected static void Restart() {
		PlayerLoop.Reset();
		Launch();
	}

	/// <summary>Signs up through the register page (which logs in) and waits for the home page.</summary>
	protected static void SignUp(string mail, string pwd = "secret1") {
		if (sm.curscenename != "RegisterPage") sm.ToRegisterPage();
		lm.WriteUsername(mail);
		lm.WritePassword(pwd);
		lm.WriteEnsureword(pwd);
		lm.accept = true;
		lm.Register();
		Assert.True(PlayerLoop.RunUntil(() => lm.LoginState && sm.curscenename == "HomePage"));
		Settle();
	}

	/// <summary>Waits until the requests under way (such as those a login starts) have their answers.</summary>
	protected static void Settle() {
		Assert.True(PlayerLoop.RunUntil(() => PlayerLoop.PendingRequests == 0));
		PlayerLoop.RunFrames(2);
		Assert.True(PlayerLoop.RunUntil(() => PlayerLoop.PendingRequests == 0));
	}

	/// <summary>The window a popup shows, once it is up.</summary>
	protected static T Popup<T>() where T : PopWindow {
		T window = UnityEngine.Object.FindObjectOfType<T>();
		Assert.True(window != null, typeof(T).Name + " is not shown");
		return window;
	}

	/// <summary>A registered page of the menu canvas.</summary>
	protected static GameObject Page(string name) {
		return Host.Get<System.Collections.Generic.Dictionary<string, GameObject>>(SceneManager.GetInstance(), "pagedic")[name];
	}

	/// <summary>A UI object (with a RectTransform) under the parent, with the components given.</summary>
	public static GameObject UI(string name, Transform parent = null, params Type[] components) {
		return Host.UI(name, parent, components);
	}
}
