// The grid mini-games in training: for each, a right and a wrong answer give the score (TrainResultController's
// count) and what the game shows for them. Games that read server questions run
// logged out (their own questions) and logged in (the server's).
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GridGameTests : TrainingTest {
	/// <summary>
	/// The squares as the game's grid dealt them, in the order their indices refer to.
	/// </summary>
	static List<GameObject> Squares(Component game) { return game.GetComponentInChildren<GridManager>().prefabsList; }
	static string Played(GameObject o) { return o.GetComponent<Animation>().lastPlayed; }
	static string Shows(GameObject o) { return o.GetComponentInChildren<Text>().text; }
	/// <summary>
	/// startTime turns non-zero once the game has dealt its board and begun timing, so taps before
	/// this point would land on a board not yet shown.
	/// </summary>
	static void Shown(Component game) { Assert.True(PlayerLoop.RunUntil(() => Host.Get<long>(game, "startTime") != 0)); }
	static T Field<T>(Component game, string name) { return Host.Get<T>(game, name); }

	// Squares flashed one by one, then tapped in that order (or the reverse): a tap out of turn ends the round.
	static void InOrder<T>(string gmid) where T : Component {
		Both(login => {
			T game = Play<T>(gmid, () => GridGame<T>().gameObject, login);
			Shown(game);
			// A copy, so the indices read here stay as first dealt even if the game's own list
			// changes as taps arrive.
			List<int> next = new List<int>(Field<List<int>>(game, "question"));
			Tap(Squares(game)[next[0]]);
			// next[1] is skipped, so this tap is out of turn and is the wrong answer, while the
			// first tap was the right one.
			Tap(Squares(game)[next[2]]);
			Scored(1, 1, 5);
			Assert.Equal("SquareShake", Played(Squares(game)[next[2]]));
		});
	}

	// A pattern lit and hidden (and turned): a lit square is right, any other wrong.
	static void Remembered<T>(string gmid, Action<T> setup = null) where T : Component {
		Both(login => {
			T game = Play<T>(gmid, () => GridGame<T>(false, setup).gameObject, login);
			Shown(game);
			List<int> lit = Field<List<int>>(game, "question");
			// The first square index not in the lit pattern; for example, if squares 0 and 1 are
			// lit, this gives 2.
			int other = Enumerable.Range(0, Squares(game).Count).First(i => !lit.Contains(i));
			Tap(Squares(game)[lit[0]]);
			Tap(Squares(game)[other]);
			Scored(1, 1, 5);
			Assert.Equal("SquareShake", Played(Squares(game)[other]));
		});
	}

	[Fact]
	public void ClickNumberInOrderWantsTheOrderShown() { InOrder<ClickNumberInOrder>("1001"); }

	[Fact]
	public void ClickNumberInverseOrderWantsTheReverseOrder() { InOrder<ClickNumberInverseOrder>("1002"); }

	[Fact]
	public void MemoryMatrixWantsTheLitSquares() { Remembered<MemoryMatrix>("1003"); }

	[Fact]
	public void RotateMemoryMatrixWantsTheLitSquaresWhereTheTurnsTookThem() { Remembered<RotateMemoryMatrix>("1004"); }

	[Fact]
	public void RotateMemoryMatrix3DWantsTheLitSquaresWhereTheFlipsTookThem() { Remembered<RotateMemoryMatrix>("1005"); }

	// A smaller grid, as the games deal after a wrong answer, keeps only its own squares, indexed in order.
	[Fact]
	public void AGridMadeSmallerKeepsOnlyItsSquares() {
		Launch();
		GridManager gm = Grid(UI("Grid"));
		// The grid is dealt at 4 × 4 and then at 3 × 3, as after a wrong answer. The frame that
		// follows lets Unity finish destroying the sixteen squares of the first deal, since
		// Destroy only takes effect at the end of a frame.
		gm.setGrid(4, 4);
		gm.setGrid(3, 3);
		PlayerLoop.RunFrames(1);
		// Each of the nine remaining squares carries its own position 0 to 8, in list order.
		Assert.Equal(Enumerable.Range(0, 9), gm.prefabsList.Select(s => Field<int>(s.GetComponent<SquareManager>(), "position")));
		Assert.Equal(9, gm.container.childCount);
	}

	[Fact]
	public void ColorCountWantsASquareOfTheCommonestColour() {
		Both(login => {
			ColorCount game = Play<ColorCount>("1006", () => GridGame<ColorCount>().gameObject, login);
			// Squares are grouped by colour and the largest group is taken. A tie would make the
			// pick depend on the order of the groups.
			Color most = Squares(game).GroupBy(s => s.GetComponent<Image>().color).OrderByDescending(g => g.Count()).First().Key;
			// A wrong tap comes first, so the right one is scored after it and the shake is seen
			// on the wrong square.
			GameObject wrong = Squares(game).First(s => s.GetComponent<Image>().color != most);
			Tap(wrong);
			Tap(Squares(game).First(s => s.GetComponent<Image>().color == most));
			Scored(1, 1, 20);
			Assert.Equal("SquareShake", Played(wrong));
		});
	}

	[Fact]
	public void NumberOrderWantsTheNumbersRisingOnBlueAndFallingOnRed() {
		Both(login => {
			NumberOrder game = Play<NumberOrder>("1009", () => GridGame<NumberOrder>().gameObject, login);
			// Only tiles with visible text take part, and they are sorted by the number they show,
			// smallest first.
			List<GameObject> tiles = Squares(game).Where(s => s.GetComponentInChildren<Text>().enabled).OrderBy(s => int.Parse(Shows(s))).ToList();
			// If the smallest tile is not the colour that wants rising order, the list is reversed
			// to falling order. Either way tiles[0] is the right first tap and tiles[1] is out of
			// turn.
			if (tiles[0].GetComponent<Image>().color != (Color)new Color32(86, 170, 255, 255)) tiles.Reverse();
			Tap(tiles[1]);
			Tap(tiles[0]);
			Scored(1, 1, 20);
			Assert.Equal("SquareShake", Played(tiles[1]));
		});
	}

	[Fact]
	public void EasyCalculateWantsTheSum() {
		Both(login => {
			EasyCalculate game = Play<EasyCalculate>("1011", () => GridGame<EasyCalculate>(true).gameObject, login);
			// The question reads as numbers joined by '+'; for example "3+4" becomes "7". Exactly
			// one square must show that sum.
			string sum = game.questionText.text.Split('+').Sum(int.Parse).ToString();
			GameObject wrong = Squares(game).First(s => Shows(s) != sum);
			Tap(wrong);
			Tap(Squares(game).Single(s => Shows(s) == sum));
			Scored(1, 1, 20);
			Assert.Equal("SquareShake", Played(wrong));
		});
	}

	[Fact]
	public void ArithmeticWantsTheOperatorThatMakesTheEquationTrue() {
		Both(login => {
			Arithmetic game = Play<Arithmetic>("1010", () => GridGame<Arithmetic>(false, g => g.texts = Many<Text>(3, g.transform).ToList()).gameObject, login);
			int[] n = game.texts.Select(t => int.Parse(t.text)).ToArray();
			// Gives the index of the operator, in the order +, -, ×, ÷, that turns the first two
			// numbers into the third. Division counts only when it is exact. For example, 6, 3, 2
			// matches only 6 ÷ 3, giving 3, so the wrong tap goes to (3 + 1) % 4 = 0. With 2, 2,
			// 4, IndexOf returns the first match, 0.
			int symbol = new[] { n[0] + n[1], n[0] - n[1], n[0] * n[1], n[0] % n[1] == 0 ? n[0] / n[1] : -1 }.ToList().IndexOf(n[2]);
			// Added so the tap's animation on the question mark can be recorded and read back.
			game.questionMark.gameObject.AddComponent<Animation>();
			Tap(Squares(game)[(symbol + 1) % 4]);
			Tap(Squares(game)[symbol]);
			Scored(1, 1, 20);
			Assert.Equal("PopOut", game.questionMark.GetComponent<Animation>().lastPlayed);
		});
	}

	[Fact]
	public void UniqueSymbolsWantsTheSymbolShownOnce() {
		Both(login => {
			UniqueSymbols game = Play<UniqueSymbols>("1027", () => {
				UniqueSymbols g = UI("UniqueSymbols", null, typeof(CreateQuestions)).AddComponent<UniqueSymbols>();
				g.symbolPrefab = UI("Symbol", null, typeof(Image), typeof(UnityEngine.EventSystems.EventTrigger), typeof(Animation), typeof(Symbols));
				return g.gameObject;
			}, login);
			Assert.True(PlayerLoop.RunUntil(() => Field<bool>(game, "canClick")));
			// Symbols are grouped by sprite name, fewest first: group 0 is the one symbol shown
			// once, and group 1 is the next rarest, whose first symbol is a wrong answer.
			var symbols = UnityEngine.Object.FindObjectsOfType<Symbols>().GroupBy(s => s.GetComponent<Image>().sprite.name).OrderBy(g => g.Count()).ToList();
			Tap(symbols[1].First().gameObject);
			Assert.Equal("SquareShake", Played(symbols[1].First().gameObject));
			// The pause lets the shake finish before the next tap is taken.
			PlayerLoop.Run(0.3f);
			Tap(symbols[0].Single().gameObject);
			Scored(1, 1, 20);
		});
	}

	// The card game: six cards in pairs; a pair found fades out, two cards that differ turn back down.
	[Fact]
	public void FlipCardScoresAPairFoundAndTurnsBackTwoThatDiffer() {
		Launch();
		FlipCard game = Play<FlipCard>("1033", () => {
			GameObject root = UI("FlipCard", null);
			UI("Text", UI("StartButton", root.transform, typeof(Image), typeof(Button)).transform, typeof(Text));
			Grid(UI("Cards", root.transform));
			FlipCard g = root.AddComponent<FlipCard>();
			// A 2 × 3 board gives the six cards, three pairs in all.
			Host.Set(Host.Set(g, "row", 2), "col", 3);
			return root;
		});
		game.buttonStart();
		// The pause lets the deal settle after the start button before the cards are read.
		PlayerLoop.Run(0.3f);
		List<GameObject> cards = Squares(game);
		Func<int, int> index = i => cards[i].GetComponent<SquareManager>().Index;
		// Among cards 1 to 5, mate is the one sharing card 0's Index and other is the first of the
		// rest. unlike is a card whose Index differs from other's, so the taps make one pair and
		// one mismatch.
		int mate = Enumerable.Range(1, 5).First(i => index(i) == index(0)), other = Enumerable.Range(1, 5).First(i => i != mate);
		int unlike = Enumerable.Range(1, 5).First(i => i != mate && index(i) != index(other));
		foreach (int i in new[] { 0, mate, other, unlike }) {
			Tap(cards[i]);
			// Each tap gets a second, so the flip, and for a second card the fade or the turn
			// back, has finished before the next one.
			PlayerLoop.Run(1f);
		}
		var canClick = Field<Dictionary<int, bool>>(game, "canClick");
		Assert.Equal(new[] { 0f, 0f }, new[] { 0, mate }.Select(i => cards[i].GetComponent<Image>().canvasRenderer.GetAlpha()));
		// The matched pair can no longer be clicked; the mismatched two can be clicked again.
		Assert.Equal(new[] { false, false, true, true }, new[] { 0, mate, other, unlike }.Select(i => canClick[i]));
		Assert.Equal("bg", cards[unlike].GetComponent<Image>().sprite.name);
		Scored(1, 1, 5);
	}

	[Fact]
	public void ClickAdditionScoresTheNumbersOfTheSumAndDealsAgainOnAWrongOne() {
		Launch();
		ClickAddition game = Play<ClickAddition>("1025", () => GridGame<ClickAddition>().gameObject);
		List<JsonData> shown = Field<List<JsonData>>(game, "questionData");
		// The target shown equals the sum of the numbers flagged as answers.
		Assert.Equal(game.targetText.text, shown.Where(d => (bool)d["answer"]).Sum(d => (int)d["num"]).ToString());
		// On every board no other set of the numbers adds up to the target.
		foreach (GridManagerNew.Question q in Field<List<GridManagerNew.Question>>(game, "questions")) {
			List<int> nums = Enumerable.Range(0, q.data3["data"].Count).Select(i => (int)q.data3["data"][i]["num"]).ToList();
			// Every non-empty subset is tried as a bitmask from 1 to 2^n − 1; with four numbers
			// that is masks 1 to 15. Exactly one subset may reach the target.
			Assert.Single(Enumerable.Range(1, (1 << nums.Count) - 1), m => nums.Where((n, i) => (m >> i & 1) == 1).Sum() == (int)q.data3["target"]);
		}
		// pos is 1-based, so 1 is taken off to index the squares.
		GameObject right = Squares(game)[(int)shown.First(d => (bool)d["answer"])["pos"] - 1];
		GameObject wrong = Squares(game)[(int)shown.First(d => !(bool)d["answer"])["pos"] - 1];
		Tap(right);
		Assert.Equal("SquareInverseColor", Played(right));
		Tap(wrong);
		Assert.Equal("SquareShake", Played(wrong));
		// After the wrong tap the board is dealt again, and questionIndex moves to 1. The answer
		// entries are read from the same shown list to clear the next board, which moves it on to
		// 2.
		PlayerLoop.Run(0.5f);
		Assert.Equal(1, Field<int>(game, "questionIndex"));
		foreach (JsonData d in shown.Where(d => (bool)d["answer"]).ToList()) Tap(Squares(game)[(int)d["pos"] - 1]);
		PlayerLoop.Run(0.5f);
		Assert.Equal(2, Field<int>(game, "questionIndex"));
		Scored(1, 1, 20);
	}

	[Fact]
	public void EquationCompareMovesOnOnlyForTheRightChoice() {
		Launch();
		EquationCompare game = Play<EquationCompare>("1019", () => GridGame<EquationCompare>(true).gameObject);
		Func<int, int> value = i => {
			string[] e = Shows(Squares(game)[i]).Split(' ');
			int a = int.Parse(e[0]), b = int.Parse(e[2]);
			return e[1] == "+" ? a + b : e[1] == "-" ? a - b : a * b;
		};
		// The answer is 0 when the left value is larger, 1 when it is smaller, and 2 when they are
		// equal; (answer + 1) % 3 is always a wrong square.
		int answer = value(0) > value(1) ? 0 : value(0) < value(1) ? 1 : 2;
		Tap(Squares(game)[(answer + 1) % 3]);
		PlayerLoop.RunFrames(2);
		Assert.Equal(0, Field<int>(game, "questionIndex"));
		Tap(Squares(game)[answer]);
		PlayerLoop.RunFrames(2);
		Assert.Equal(1, Field<int>(game, "questionIndex"));
		Scored(1, 1, 20);
	}

	[Fact]
	public void TrafficLightMovesOnOnlyForThePedalOfTheLight() {
		Launch();
		TrafficLight game = Play<TrafficLight>("1018", () => {
			TrafficLight g = UI("TrafficLight", null, typeof(CreateQuestions)).AddComponent<TrafficLight>();
			g.lights = Many<Image>(3, g.transform).ToList();
			g.pedals = Many<Animation>(3, g.transform).ToList();
			g.buttons = Many<Button>(3, g.transform).ToList();
			foreach (Button b in g.buttons) b.gameObject.AddComponent<Kuang>();
			return g.gameObject;
		});
		Assert.True(PlayerLoop.RunUntil(() => Field<bool>(game, "canStep")));
		PlayerLoop.Run(0.3f);
		int light = Field<int>(game, "nowLight");
		// The lights are read through the order 1, 0, 2 by the light index, and the light that is
		// on is fully opaque.
		Assert.Equal(1f, game.lights[new[] { 1, 0, 2 }[light]].canvasRenderer.GetAlpha());
		game.buttons[(light + 1) % 3].Click();
		PlayerLoop.RunFrames(2);
		// The wrong pedal still plays its step, but the question does not advance.
		Assert.Equal("CarStep", game.pedals[(light + 1) % 3].lastPlayed);
		Assert.Equal(0, Field<int>(game, "questionIndex"));
		game.buttons[light].Click();
		PlayerLoop.RunFrames(2);
		Assert.Equal(1, Field<int>(game, "questionIndex"));
		Scored(1, 1, 20);
		// Each answer's time runs from its light coming on.
		Assert.InRange(Host.Get<int>(UnityEngine.Object.FindObjectOfType<TrainResultController>(), "resptime"), 0, 20000);
	}

	[Fact]
	public void TrueColorShowsTheTipAfterThreeWrongAnswersAndHidesItOnARightOne() {
		Launch();
		TrueColor game = Play<TrueColor>("1015", () => GridGame<TrueColor>(true, g => {
			g.tip = UI("Tip", g.transform, typeof(Text));
			g.tip.SetActive(false);
			g.buttons = Many<Button>(2, g.transform).ToList();
			foreach (Button b in g.buttons) { b.gameObject.AddComponent<Kuang>(); UI("Text", b.transform, typeof(Text)); }
		}).gameObject);
		for (int i = 0; i < 4; i++) {
			// The tip is hidden through the first three wrong answers and shows only before the
			// fourth answer.
			Assert.Equal(i == 3, game.tip.activeSelf);
			// 1 − answer is the other of the two buttons, so the first three clicks are wrong and
			// the fourth is right.
			game.buttons[i < 3 ? 1 - Field<int>(game, "answer") : Field<int>(game, "answer")].Click();
			PlayerLoop.Run(0.5f);
		}
		Assert.False(game.tip.activeSelf);
		// Wrong answers advance the question too, so four answers bring questionIndex to 4.
		Assert.Equal(4, Field<int>(game, "questionIndex"));
		Scored(1, 3, 20);
	}

	[Fact]
	public void DontStepWhiteMovesTheRowsDownOnlyForTheColouredTile() {
		Launch();
		DontStepWhite game = Play<DontStepWhite>("1016", () => {
			DontStepWhite g = UI("DontStepWhite", null, typeof(CreateQuestions)).AddComponent<DontStepWhite>();
			g.cache = Grid(UI("Cache", g.transform));
			g.managers = Enumerable.Range(0, 5).Select(i => Grid(UI("Row" + i, g.transform))).ToList();
			g.panels = g.managers.Select(m => (RectTransform)m.transform).ToList();
			// Each row panel is 100 high, which is the step the rows move down on a right tap.
			foreach (RectTransform p in g.panels) p.sizeDelta = new Vector2(400, 100);
			g.sprites = Enumerable.Range(0, 3).Select(i => Resources.Load<Sprite>("Images/tile" + i)).ToList();
			return g.gameObject;
		});
		List<GameObject> bottom = game.managers[0].prefabsList;
		// The coloured tile is the first in the bottom row whose sprite is not sprites[0]. The
		// wrong tap wraps within the row at four tiles.
		int tile = bottom.FindIndex(s => s.GetComponent<Image>().sprite != game.sprites[0]);
		float y = game.panels[1].localPosition.y;
		Sprite colour = bottom[tile].GetComponent<Image>().sprite;
		Tap(bottom[(tile + 1) % 4]);
		PlayerLoop.RunFrames(2);
		Assert.Equal(y, game.panels[1].localPosition.y);
		Tap(bottom[tile]);
		PlayerLoop.RunFrames(2);
		Assert.Equal(y - 100, game.panels[1].localPosition.y);
		// The coloured sprite the bottom row held is kept in the cache row at the same index.
		Assert.Equal(colour, game.cache.prefabsList[tile].GetComponent<Image>().sprite);
		Scored(1, 1, 20);
	}
}
