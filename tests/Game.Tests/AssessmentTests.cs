/*
 * Plays the cognitive assessment levels through the assessment window and their answer buttons,
 * and checks the scores, the shown rates and the JSON uploaded to the server. Enter registers a
 * hand-built level whose answer buttons call Choose, walks from the home menu through the window
 * as a female tester of 30, and raises PlayerLoop.TimeFactor once the level is up. Tester then
 * answers from a ticker whenever the level's reaction time passes a threshold, mostly getting
 * every fourth answer wrong, and Finish waits for the result panel and checks the single upload.
 * The static answers list links the level builder to Press.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServer;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AssessmentTests : SceneTest {

	/// <summary>The assessment page's window, as the page holds it (entry closed until the tester is known).</summary>
	static AssessmentWindowNew Window() {
		AssessmentWindowNew w = null;
		PlayerLoop.Build(() => w = Host.Script<AssessmentWindowNew>("AssessmentWindow", Page("AssessmentPage").transform));
		// Entry starts disabled, with its click wired to EnterPress here; the window itself turns
		// it on once both gender and age are set, as the first test checks.
		w.enterbtn.interactable = false;
		w.enterbtn.onClick.AddListener(w.EnterPress);
		PlayerLoop.RunFrames(1);
		return w;
	}

	/// <summary>
	/// Filled by Enter's level builder and read by Press, so it holds the buttons of the level
	/// built last.
	/// </summary>
	static List<Button> answers;

	/// <summary>Presses the level's answer button that calls Choose with this answer.</summary>
	static void Press(int answer) { answers[answer].Click(); }

	/// <summary>From the start, the menu's assessment entry, then the window: a female tester of 30 enters the test's level.</summary>
	static T Enter<T>(Action<T> build = null) where T : AssessmentTest {
		string level = typeof(T).Name;
		// The builder runs when the game loads the level named after T: it puts the level's script
		// on a fresh canvas, adds seven answer buttons wired to Choose, then runs the test's own
		// build for the extra parts that level needs.
		PlayerLoop.RegisterLevel(level, 5, () => {
			T t = Host.Script<T>(level, UI(level, null, typeof(Canvas)).transform);
			// Hidden at the start, so that Finish, which waits for the panel to be active,
			// succeeds only once the level shows its result.
			t.ResultPanel.SetActive(false);
			answers = Children<Button>(t.transform, 7);
			// Copying i into k gives each listener its own index; capturing the loop variable
			// itself would make all seven call Choose(7).
			for (int i = 0; i < 7; i++) { int k = i; answers[i].onClick.AddListener(() => t.Choose(k)); }
			if (build != null) build(t);
		});
		Launch();
		MenuList menu = null;
		PlayerLoop.Build(() => menu = Host.Script<MenuList>("MenuList", Page("HomePage").transform));
		AssessmentWindowNew w = Window();
		menu.toAssessmentPage();
		w.Show(level);
		w.ChooseGender(2);
		w.EditAges("30");
		w.enterbtn.Click();
		Assert.True(PlayerLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<T>() != null));
		PlayerLoop.TimeFactor = 100;
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	/// <summary>The tester: each frame on which the test waits for an answer (its reaction time grows), once
	/// it has waited ms, answers (n: answers given before); watch runs on every frame.</summary>
	static void Tester(AssessmentTest t, float ms, Action<int> answer, Action watch = null) {
		float last = -1;
		int n = 0;
		PlayerLoop.AddTicker(() => {
			if (watch != null) watch();
			// Fires on each frame where the reaction time has moved and is at least ms. An answer
			// that does not stop the clock is therefore tried again on the next frame with n one
			// higher, while a reaction time that stands still, as it does between trials, fires
			// nothing.
			if (t.reactiontime != last && t.reactiontime >= ms) answer(n++);
			last = t.reactiontime;
			return true;
		});
	}

	/// <summary>Runs to the result panel and the server's answer; the upload carries the test and the tester.</summary>
	static JsonData Finish(AssessmentTest t, string id, string rate, string percentage = "100%") {
		// The panel and the shown percentage must both hold at once; the single upload then has to
		// carry the test's id and the tester entered in Enter.
		Assert.True(PlayerLoop.RunUntil(() => t.ResultPanel.activeSelf && t.percentagetext.text == percentage, 120));
		JsonData sent = JsonMapper.ToObject(Api.Received("uploadassessmentdata").Single()["json"]);
		Assert.Equal(id, (string)sent["assessmentid"]);
		Assert.Equal("female", (string)sent["gender"]);
		Assert.Equal(30, (int)sent["age"]);
		Assert.Equal(rate, t.correctratetext.text);
		return sent;
	}

	static List<T> Children<T>(Transform parent, int count, params Type[] more) where T : Component {
		// Each object is named after T with its index and carries T first, then the extra
		// components, so Children<Image>(p, 15, typeof(Button)) gives Image0 to Image14, each with
		// a Button.
		return Enumerable.Range(0, count).Select(i => UI(typeof(T).Name + i, parent, more.Prepend(typeof(T)).ToArray()).GetComponent<T>()).ToList();
	}

	/// <summary>
	/// Reduces a group of images to one string of sprite names and colours, so a sample and a
	/// choice box can be compared as a whole.
	/// </summary>
	static string Look(List<Image> imgs) { return string.Join(",", imgs.Select(i => i.sprite.name + i.color)); }

	[Fact]
	public void TheWindowEntersOnceTheTesterIsKnownAndKeepsTheTester() {
		Launch();
		AssessmentWindowNew w = Window();
		Assert.Equal("male", PlayerPrefs.GetString("AssessTesterGender"));
		w.Show("ASTGameController");
		Assert.True(w.BGPanel.activeSelf);
		Assert.False(w.enterbtn.interactable);
		w.ChooseGender(2);
		Assert.Same(w.femalelight, w.GenderFemale.sprite);
		Assert.False(w.enterbtn.interactable);
		w.EditAges("30");
		Assert.True(w.enterbtn.interactable);
		Restart();
		PlayerLoop.Build(() => new GameObject("GoTo").AddComponent<GOTOAssessment>());
		w = Window();
		Assert.Equal("AssessmentPage", sm.curscenename);
		Assert.True(Page("AssessmentPage").activeSelf);
		Assert.False(Page("HomePage").activeSelf);
		Assert.Same(w.femalelight, w.GenderFemale.sprite);
		Assert.True(w.enterbtn.interactable);
	}

	[Fact]
	public void ArrowTaskScoresTheThreeAssessedBlocks() {
		ASTGameController c = Enter<ASTGameController>();
		Tester(c, 300, n => {
			Image img = new[] { c.leftimg, c.centerimg, c.rightimg }.First(i => i.gameObject.activeSelf);
			// When the question reads 方向, the arrow's direction decides; otherwise the side where
			// the arrow is shown decides. Button 1 means left and button 2 means right.
			bool left = c.qtext.text == "方向" ? img.sprite.name.EndsWith("leftarrow") : img == c.leftimg;
			int k = Host.Get<int>(c, "trialnumber");	// a quarter answered wrong, a quarter left to time out
			// Trials with trialnumber % 4 of 0 or 1 are answered right, 2 is left to time out and
			// 3 is answered wrong, so two in four are right, which the 50.0% below checks.
			if (k % 4 != 2) Press(left != (k % 4 == 3) ? 1 : 2);
		});
		JsonData sent = Finish(c, "1001", "50.0%");
		Assert.Equal("75", c.scoretext.text);
		Assert.Equal(7, sent["answerlist"].Count);
		Assert.Equal(80, sent["answerlist"][6]["question"].Count);
	}

	[Fact]
	public void BigLittleCircleFollowsTheColoursRule() {
		BLCGameController c = Enter<BLCGameController>();
		Tester(c, 300, n => {
			string want = c.qtext.text.Contains("较小") ? "abgsmallpot" : "abgbigpot";
			// Every fourth answer goes to the other button, so three of four are right, hence
			// 75.0%.
			Press(c.btn1.sprite.name.EndsWith(want) != (n % 4 == 3) ? 1 : 2);
		});
		Finish(c, "1002", "75.0%");
	}

	[Fact]
	public void DelayedMatchingCountsATrialSolvedWithinFourPicks() {
		string sample = null;
		int trial = 0, picks = 0;
		DMSGameController c = Enter<DMSGameController>(t => {
			foreach (List<Image> box in new[] { t.qimgs, t.box1imgs, t.box2imgs, t.box3imgs, t.box4imgs }) box.AddRange(Children<Image>(t.transform, 4));
		});
		Tester(c, 300, n => {
			int right = new[] { c.box1imgs, c.box2imgs, c.box3imgs, c.box4imgs }.ToList().FindIndex(b => Look(b) == sample) + 1;
			// trial is 1 for the first sample, so answerlist[i] is trial i+1. A trial with trial %
			// 4 == 0 picks wrong every time, and one with 2 misses only its first pick; right % 4
			// + 1 is the box after the right one, with 4 wrapping to 1.
			bool wrong = trial % 4 == 0 || (trial % 4 == 2 && picks == 0);
			picks++;
			Press(wrong ? right % 4 + 1 : right);
		}, () => {
			// A sample that is shown and differs from the last one starts a new trial and resets
			// its pick count.
			if (c.qimgs[0].gameObject.activeSelf && c.qimgs[0].sprite != null && Look(c.qimgs) != sample) { sample = Look(c.qimgs); trial++; picks = 0; }
		});
		JsonData sent = Finish(c, "1003", "75.0%");
		Assert.Equal(23, sent["answerlist"].Count);
		// answerlist[5] is trial 6, missed first and solved later; answerlist[7] is trial 8, whose
		// four picks are all wrong.
		Assert.Equal("no,yes", sent["answerlist"][5]["firstchoicecorrect"] + "," + sent["answerlist"][5]["anychoicecorrect"]);
		Assert.Equal(4, sent["answerlist"][7]["choices"].Count);
		Assert.Equal("", (string)sent["answerlist"][7]["anychoicecorrect"]);
	}

	[Fact]
	public void PatternMemoryPicksTheSeenPicture() {
		List<string> seen = new List<string>();
		bool showing = false;
		PRMGameController c = Enter<PRMGameController>(t => { t.btnobj1.AddComponent<Image>(); t.btnobj2.AddComponent<Image>(); });
		Tester(c, 300, n => {
			showing = false;
			Press(seen.Contains(c.btn1.sprite.name) != (n % 4 == 3) ? 1 : 2);
		}, () => {
			if (!c.centerpanel.gameObject.activeSelf) return;
			if (!showing) seen.Clear();
			showing = true;
			seen.Add(c.centerimg.sprite?.name);
		});
		Finish(c, "1006", "75.0%");
	}

	[Fact]
	public void SpatialSpanStopsAtTheFirstSpanFailedThreeTimes() {
		List<int> shown = new List<int>();
		int clicks = 0;
		SSPGameController c = Enter<SSPGameController>(t => {
			t.boxeslist2.AddRange(Children<Image>(UI("Boxes", t.transform).transform, 15, typeof(Button)).Select(i => i.rectTransform));
			t.imgeslist2.AddRange(t.boxeslist2.Select(b => UI("img", b, typeof(Image)).GetComponent<Image>()));
		});
		Tester(c, 100, n => {
			// Only in sequences of four or more boxes is the last click sent to a box that was
			// never lit, so every span from four on fails.
			bool wrong = shown.Count >= 4 && clicks == shown.Count - 1;
			c.Choose(c.boxeslist2[wrong ? Enumerable.Range(0, 15).First(i => !shown.Contains(i)) : shown[clicks]]);
			clicks++;
		}, () => {
			int lit = c.imgeslist2.FindIndex(i => i.color.a > 0);
			if (lit < 0) return;
			// A lit box after clicks means a new sequence is showing, so the old record is
			// dropped; a box lit over several frames is added only once.
			if (clicks > 0) { shown.Clear(); clicks = 0; }
			if (shown.Count == 0 || shown[shown.Count - 1] != lit) shown.Add(lit);
		});
		JsonData sent = Finish(c, "1010", "80.0%");
		Assert.Equal("40", c.scoretext.text);
		Assert.Equal(4, sent["answerlist"].Count);
		Assert.Equal("no", (string)sent["answerlist"][3]["spanpassed"]);
	}

	[Fact]
	public void StopSignalRunsItsTwentyOneSubBlocks() {
		SSTGameController c = Enter<SSTGameController>();
		// The arrow's way, but wrong on every 4th trial of the first block; stop trials 0 and 2 of a block withheld, 1 and 3 pressed.
		Tester(c, 300, n => {
			if (!c.centerimg.gameObject.activeSelf) return;
			// The code reads the current trial's question at trialnumber - 1 in CurrentQuestion.
			int trial = Host.Get<int>(c, "trialnumber"), stop = (int)Host.Get<JsonData>(c, "CurrentQuestion")["question"][trial - 1]["stopptrialseries"];
			if (stop % 2 == 0) return;
			Press(c.centerimg.sprite.name.EndsWith("leftarrow") != (Host.Get<int>(c, "blockindex") == 1 && trial % 4 == 0) ? 1 : 2);
		});
		JsonData sent = Finish(c, "1012", "86.9%");
		Assert.Equal("130", c.scoretext.text);
		// The 21 sub-blocks of 16 trials each, flattened: trial i is question i % 16 of sub-block
		// i / 16.
		List<JsonData> trials = Enumerable.Range(0, 21 * 16).Select(i => sent["answerlist"][i / 16]["question"][i % 16]).ToList();
		Assert.Equal(40, trials.Count(q => (string)q["falledstop"] == "yes" && (string)q["trialresponse"] == "incorrect"));
		// A withheld stop hears the signal at its ssd (a negative one with the arrow), within a frame (at most 1/3 s here).
		Assert.All(trials.Where(q => (int)q["stopptrialseries"] % 2 == 0), q => Assert.InRange((int)q["measuredssd"], Math.Max((int)q["nominalssd"], 0), Math.Max((int)q["nominalssd"], 0) + 340));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void ExpressiveAttentionAsksWordThenColourThenInk() {
		PassExpressiveAttentionController c = Enter<PassExpressiveAttentionController>(t => t.btntext.AddRange(Children<Text>(t.transform, 4)));
		Color32[] colors = Host.Get<Color32[]>(c, "colorstore");
		string[] words = { "红", "黄", "蓝", "绿" };
		Tester(c, 200, n => {
			// An empty word means a colour patch is shown, so the ink is the image's colour;
			// otherwise it is the word's colour.
			Color ink = c.queText.text == "" ? c.queImage.color : c.queText.color;
			// Questions mentioning 文字相同 are answered by the word's index in words, the rest by the
			// ink's index in colorstore; a wrong answer is the next index, with 3 wrapping to 0.
			int right = c.qtext.text.Contains("文字相同") ? Array.IndexOf(words, c.queText.text) : Array.FindIndex(colors, k => k == ink);
			Press(n % 4 == 3 ? (right + 1) % 4 : right);
		});
		Finish(c, "1014", "75.0%");
	}

	[Fact]
	public void ReceptiveAttentionMarksSameLettersThenSameNames() {
		PassReceptiveAttentionController c = Enter<PassReceptiveAttentionController>(t => {
			t.btntext.AddRange(Children<Text>(t.transform, 2));
			t.btnimg.AddRange(Children<Image>(t.transform, 2));
		});
		Tester(c, 200, n => {
			string pair = c.queText.text.ToUpper();
			// Compares the two letters without regard to case: button 0 for same, 1 for different,
			// flipped on every fourth answer.
			Press((pair[0] == pair[1]) != (n % 4 == 3) ? 0 : 1);
		});
		JsonData sent = Finish(c, "1016", "75.0%");
		Assert.Equal("namesame", (string)sent["answerlist"][3]["assessmode"]);
	}

	[Theory]
	[InlineData(PassVisualSearchController.GameStyle.visualsearch, "1012", 61)]
	[InlineData(PassVisualSearchController.GameStyle.plannedconnections, "1013", 234)]
	public void VisualSearchFindsTheTargetsAndConnectsInOrder(PassVisualSearchController.GameStyle style, string id, int targets) {
		string layout = null;
		int k = 0;
		PassVisualSearchController c = Enter<PassVisualSearchController>(t => {
			t.gamestyle = style;
			t.boxeslist2.AddRange(Children<Image>(UI("Boxes", t.transform).transform, 50).Select(i => i.rectTransform));
			foreach (RectTransform b in t.boxeslist2) UI("text", b, typeof(Text));
		});
		Func<RectTransform, string> text = b => b.GetComponentInChildren<Text>().text;
		Tester(c, 200, n => {
			List<RectTransform> boxes = c.boxeslist2.Where(b => b.gameObject.activeSelf).ToList();
			// A changed set of shown texts means a new screen, so the count of targets hit starts
			// again.
			if (string.Join(",", boxes.Select(text)) != layout) { layout = string.Join(",", boxes.Select(text)); k = 0; }
			RectTransform mark = boxes.FirstOrDefault(b => !b.GetComponent<Image>().raycastTarget);
			// With no box marked, k picks the next target: 0-A alternates 0, A, 1, B, so k = 3
			// wants B; A-B wants letters from A; otherwise numbers from 0.
			string want = mark != null ? text(mark) : c.qtext.text.Contains("0-A") ? (k % 2 == 0 ? (k / 2).ToString() : ((char)('A' + k / 2)).ToString())
				: c.qtext.text.Contains("A-B") ? ((char)('A' + k)).ToString() : k.ToString();
			bool wrong = n % 4 == 3;
			Image box = boxes.First(b => b.GetComponent<Image>().raycastTarget && (text(b) == want) != wrong).GetComponent<Image>();
			if (!wrong) k++;
			c.Press(box);
			c.Release(box);
		});
		// Every fourth press is wrong, so reaching targets right presses costs (targets - 1) / 3
		// wrong ones: 61 gives 20 wrong and 6100/81 = 75.3%, while 234 gives 77 wrong and
		// 23400/311 = 75.2%.
		Finish(c, id, (targets * 100f / (targets + (targets - 1) / 3)).ToString("F1") + "%");
	}

	/// <summary>The matrix level: 9 figure areas, 6 choice buttons and the line figures' points.</summary>
	static void Matrix(PassMatrixController t) {
		t.cells.AddRange(Children<Image>(t.GamePanel.transform, 9).Select(i => i.rectTransform));
		t.choices.AddRange(Children<Image>(t.GamePanel.transform, 6, typeof(Button)).Select(i => i.rectTransform));
		// Fields posline0 to posline6 get 3 points each for the first five, 8 for the sixth and 40
		// for the seventh, all on a grid of x 0, 0.5 or 1 and y 0 or 1.
		for (int i = 0; i < 7; i++)
			Host.Set(t, "posline" + i, Enumerable.Range(0, i < 5 ? 3 : (i == 5 ? 8 : 40)).Select(p => new Vector2(p % 3 / 2f, p % 2)).ToArray());
	}

	static List<int> Ints(JsonData list) { return Global.StringArrayToIntArray(Global.StringToArray(list.ToString())); }

	[Fact]
	public void EachMatrixPuzzlesRowsFollowOneRuleThatOneChoiceContinues() {
		Launch();
		PassMatrixController c = null;
		PlayerLoop.Build(() => Matrix(c = Host.Script<PassMatrixController>("Matrix", null)));
		MethodInfo effect = typeof(PassMatrixController).GetMethod("ChangeEffect", BindingFlags.NonPublic | BindingFlags.Instance);
		int near = 0;	// puzzles whose answer is the choice differing in fewest cells from the others
		for (int id = 1; id <= 27; id++) {
			JsonData q = c.CreatQuestion(1, id)["question"][0];
			List<int> rule = (string)q["rule"] == "none" ? null : Ints(q["rule"]);
			List<string> choices = Enumerable.Range(0, 6).Select(i => (string)q["choices"][i]).ToList();
			// Cells 0 to 7 come from the puzzle and cell 8 is the answer choice, so the third row
			// is checked against the answer too.
			List<string> cells = Enumerable.Range(0, 8).Select(i => (string)q["matrix"][i]).Append(choices[(int)q["answer"]]).ToList();
			Assert.Equal(6, choices.Distinct().Count());
			// Picks the choice whose characters differ least in total from all six choices;
			// counting how often that choice is the answer tests whether the answer can be spotted
			// this way.
			if (choices.OrderBy(x => choices.Sum(y => x.Zip(y, (a, b) => a != b ? 1 : 0).Sum())).First() == cells[8]) near++;
			for (int i = 0; i < 9; i++) {
				// The first cell of each row is given; each of the other two must come from its
				// left neighbour, with each value mapped through rule when there is one, then each
				// mode applied in order through ChangeEffect.
				if (i % 3 == 0) continue;
				List<int> next = Ints(cells[i - 1]).Select(v => rule == null ? v : rule[v]).ToList();
				foreach (int m in Ints(q["modes"])) next = (List<int>)effect.Invoke(c, new object[] { next, m });
				Assert.Equal(cells[i], Global.ArrayToString(next));
			}
		}
		Assert.True(near < 9);	// as by chance (1 in 6), not every time
	}

	[Fact]
	public void MatrixPuzzlesScoreTheRightChoices() {
		PassMatrixController c = Enter<PassMatrixController>(Matrix);
		Tester(c, 300, n => {
			int right = (int)Host.Get<JsonData>(c, "CurrentQuestion")["question"][0]["answer"];
			// Every fourth answer picks the choice after the right one, with 5 wrapping to 0.
			Press(n % 4 == 3 ? (right + 1) % 6 : right);
		});
		Finish(c, "1018", "80.0%");
		Assert.Equal("120", c.scoretext.text);
		Assert.True(c.cells[0].childCount > 0 && c.choices[5].childCount > 0);
		// Figures are drawn into the given cells and into the choices, while the ninth cell stays
		// empty.
		Assert.Equal(0, c.cells[8].childCount);
	}
}
