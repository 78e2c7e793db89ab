// The start example: runs the first scene in the player loop and prints the program's log, each page it
// shows and each popup. Argument: game seconds to run (default: until the program quits).
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public static class Program {
	public static void Main(string[] args) {
		float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 0f;
		StartScene.RegisterLevels();
		Application.LoadLevel(StartScene.FirstLevel);
		string page = null;
		PopWindow popup = null;
		while (!PlayerLoop.QuitRequested && (seconds <= 0f || Time.time < seconds)) {
			PlayerLoop.Step();
			SceneManager sm = SceneManager.GetInstance();
			if (sm != null && sm.curscenename != page) {
				page = sm.curscenename;
				Console.WriteLine("== Page: " + page);
			}
			PopWindow shown = UnityEngine.Object.FindObjectOfType<PopWindow>();
			if (shown != popup && shown != null) {
				Text text = Host.Get<object>(shown, "messagetext") as Text;
				Console.WriteLine("== Popup " + shown.name + ": " + (text != null ? text.text : string.Empty));
			}
			popup = shown;
		}
	}
}
