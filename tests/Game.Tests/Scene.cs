// Test helpers: a fresh engine state per test and builders for the objects a scene or prefab holds.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest : IDisposable {
	protected SceneTest() {
		PlayerLoop.Reset();
		PlayerLoop.TimeFactor = 1f;
		PlayerLoop.FrameSleep = 1;
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Application.persistentDataPath = dir;
	}

	public virtual void Dispose() {
		foreach (Exception e in PlayerLoop.Exceptions) Console.Error.WriteLine("script exception: " + e.Message + e.StackTrace.Split((char)10)[0]);
		PlayerLoop.Reset();
	}

	/// <summary>The program's start: the first scene, built by the start example, for a few frames.</summary>
	protected static void Launch() {
		StartScene.RegisterLevels();
		Application.LoadLevel(StartScene.FirstLevel);
		PlayerLoop.RunFrames(3);
	}

	/// <summary>A registered page of the menu canvas.</summary>
	protected static GameObject Page(string name) {
		return Host.Get<System.Collections.Generic.Dictionary<string, GameObject>>(SceneManager.GetInstance(), "pagedic")[name];
	}

	/// <summary>A UI object (with a RectTransform) under the parent, with the components given.</summary>
	public static GameObject UI(string name, Transform parent = null, params Type[] components) {
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent, false);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	public static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }
}
