// The start example: runs the first scene in the player loop and prints the program's log, each page it
// shows and each popup. Arguments: [game seconds to run, 0 = until it quits] [e-mail password]: with an
// e-mail, when no saved account logs in by itself, the user signs up with it (or logs in if it exists).
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public static class Program {
	public static void Main(string[] args) {
		float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 0f;
		string mail = args.Length > 2 ? args[1] : null, password = args.Length > 2 ? args[2] : null;
		StartScene.RegisterLevels();
		Application.LoadLevel(StartScene.FirstLevel);
		string page = null;
		System.Collections.Generic.List<PopWindow> popups = new System.Collections.Generic.List<PopWindow>();
		float typedAt = -1f;
		while (!PlayerLoop.QuitRequested && (seconds <= 0f || Time.time < seconds)) {
			PlayerLoop.Step();
			SceneManager sm = SceneManager.GetInstance();
			LoginManager lm = LoginManager.GetInstance();
			if (sm != null && sm.curscenename != page) {
				page = sm.curscenename;
				Console.WriteLine("== Page: " + page);
			}
			PopWindow[] shown = UnityEngine.Object.FindObjectsOfType<PopWindow>();
			foreach (PopWindow w in shown) {
				if (popups.Contains(w)) continue;
				Text text = Host.Get<object>(w, "messagetext") as Text;
				Console.WriteLine("== Popup " + w.name + ": " + (text != null ? text.text : string.Empty));
			}
			popups = new System.Collections.Generic.List<PopWindow>(shown);
			if (mail != null && typedAt < 0f && Time.time > 1f && !lm.LoginState && !lm.AutoLogin) {
				typedAt = Time.time;
				Console.WriteLine("== The user signs up as " + mail);
				sm.ToRegisterPage();
				lm.WriteUsername(mail);
				lm.WritePassword(password);
				lm.WriteEnsureword(password);
				lm.accept = true;
				lm.Register();
			} else if (typedAt > 0f && Time.time > typedAt + 3f && !lm.LoginState) {
				typedAt = float.MaxValue;
				Console.WriteLine("== The user logs in as " + mail);
				lm.Login();
			}
		}
	}
}
