// The gesture, timing and collision mini-games in training: for each, a wrong and a right answer, played as
// the player plays them (taps, flicks, shakes, or the contact the engine reports), give the score that
// TrainResultController counts. Games that read server questions run logged out and logged in.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MoreGameTests : TrainingTest {
	// The question data's directions: 1 up, 2 right, 3 down, 4 left.
	static readonly Vector2[] Way = { Vector2.zero, Vector2.up * 100, Vector2.right * 100, Vector2.down * 100, Vector2.left * 100 };

	/// <summary>
	/// Reads a game's private member by name, so a test can learn which answer the game chose
	/// before playing it.
	/// </summary>
	static T Field<T>(Component game, string name) { return Host.Get<T>(game, name); }

	// A game's root object, the size of the screen.
	static GameObject Root(params Type[] components) {
		GameObject root = UI("Game", null, components);
		((RectTransform)root.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
		return root;
	}

	// Fingers put down on the object and lifted delta further.
	static void Finger(GameObject o, Vector2 delta, int fingers = 1) {
		Vector2 at = new Vector2(100, 100);
		// Every finger is a separate Touch at the same point, so the touch count is already 2 when
		// the press arrives for a two-finger gesture.
		Input.touches.AddRange(Enumerable.Repeat(new Touch { position = at }, fingers));
		o.GetComponent<EventTrigger>().OnPointerDown(new PointerEventData { position = at });
		// Only the first touch moves, to the same place as the pointer-up event.
		Input.touches[0] = new Touch { position = at + delta };
		o.GetComponent<EventTrigger>().OnPointerUp(new PointerEventData { position = at + delta });
		// Cleared so the frames after the gesture see no finger down.
		Input.touches.Clear();
	}

	[Fact]
	public void KiteWantsWhereABlueKitePointsAndWhereAnOrangeKiteFlies() {
		Both(login => {
			Kite game = Play<Kite>("1014", () => {
				// Each of the nine kites gets the blue texture at index 0 and the orange one at
				// index 1.
				Kite g = Root(typeof(InputGesture)).AddComponent<Kite>();
				for (int i = 0; i < 9; i++) {
					GameObject kite = UI("Kite" + i, g.transform, typeof(RawImage), typeof(Animation), typeof(SpriteAnimationWrapTexture));
					kite.AddComponent<KiteController>().imgs = new List<Texture> { Resources.Load<Texture>("Images/1014/blue"), Resources.Load<Texture>("Images/1014/orange") };
					g.kites.Add((RectTransform)kite.transform);
				}
				return g.gameObject;
			}, login);
			// A short run lets the game pick the colour and both directions before they are read.
			PlayerLoop.Run(0.3f);
			// Colour 0 (blue, as the texture check below confirms) wants pointDirection; any other
			// colour wants moveDirection.
			int color = Field<int>(game, "color"), want = Field<int>(game, color == 0 ? "pointDirection" : "moveDirection");
			RawImage kite = game.kites[0].GetComponent<RawImage>();
			Assert.Equal(Resources.Load<Texture>(color == 0 ? "Images/1014/blue" : "Images/1014/orange"), kite.texture);
			// The wrong flick is the next direction round from the wanted one: for want 4 (left)
			// it is Way[1] (up), so the kite shakes.
			Finger(game.gameObject, Way[want % 4 + 1]);
			Assert.Equal("ShakeKite", kite.GetComponent<Animation>().lastPlayed);
			Finger(game.gameObject, Way[want]);
			Scored(1, 1, 20);
		});
	}

	[Fact]
	public void ArrowWantsAFlickWhereABlueArrowPointsAndAgainstAnOrangeOne() {
		Launch();
		Arrow game = Play<Arrow>("1012", () => {
			Arrow g = Host.Objects(Root(typeof(InputGesture)).AddComponent<Arrow>());
			g.arrow.gameObject.AddComponent<Animation>();
			return g.gameObject;
		});
		PlayerLoop.Run(1.1f);	// the arrow pops out
		// Colour 1 wants a flick where the arrow points. Any other colour wants the opposite way,
		// which (dir + 1) % 4 + 1 gives: 1 becomes 3, 2 becomes 4, 3 becomes 1, 4 becomes 2.
		int dir = Field<int>(game, "directionIndex"), want = Field<int>(game, "colorIndex") == 1 ? dir : (dir + 1) % 4 + 1;
		// Way[want % 4 + 1] is never Way[want], so this first flick is the wrong answer.
		Finger(game.gameObject, Way[want % 4 + 1]);
		Assert.Equal("SquareShake", game.arrow.GetComponent<Animation>().lastPlayed);
		Finger(game.gameObject, Way[want]);
		Scored(1, 1, 20);
	}

	[Fact]
	public void NumberCompareWantsATapForTheSameNumberAndAFlickUpOrDownForALargerOrSmallerOne() {
		Both(login => {
			NumberCompare game = Play<NumberCompare>("1007", () => {
				NumberCompare g = Root(typeof(CreateQuestions), typeof(InputGesture)).AddComponent<NumberCompare>();
				g.cube = UI("Cube", null, typeof(Image), typeof(Animation), typeof(SquareManager));
				UI("Text", g.cube.transform, typeof(Text));
				return g.gameObject;
			}, login);
			// The number is read only once the tile has reached the middle.
			Assert.True(PlayerLoop.RunUntil(() => Field<bool>(game, "isInMiddle")));
			// The first SquareManager found is taken as the tile on show.
			SquareManager[] tiles = UnityEngine.Object.FindObjectsOfType<SquareManager>();
			int before = Field<int>(game, "previousNumber"), now = int.Parse(tiles[0].GetComponentInChildren<Text>().text);
			// The same number wants a tap (zero delta), a larger one wants up and a smaller one
			// wants down. For example, 3 then 5 wants Way[1].
			Vector2 right = now == before ? Vector2.zero : now > before ? Way[1] : Way[3];
			// The wrong gesture is down when up is wanted, and up otherwise, so a tap question
			// also gets an up flick.
			Finger(game.gameObject, right == Way[1] ? Way[3] : Way[1]);
			Assert.Equal("SquareShake", tiles[0].GetComponent<Animation>().lastPlayed);
			Finger(game.gameObject, right);
			Scored(1, 1, 20);
			Ended(game);
		});
	}

	// The gesture a ShakeMe question asks for (TrueColorAssets.QuestionType); 别动 asks for none.
	static void Gesture(GameObject o, int type) {
		// Type 3 is a shake: one frame of acceleration 2 on x, then one frame at rest.
		if (type == 3) {
			Input.acceleration = new Vector3(2, 0, 0);
			PlayerLoop.RunFrames(1);
			Input.acceleration = Vector3.zero;
			PlayerLoop.RunFrames(1);
		} else if (type != 6) {
			// Type 2 taps twice, type 7 three times and the rest once. Type 4 flicks up instead of
			// tapping, and type 5 presses with two fingers.
			for (int i = type == 2 ? 2 : type == 7 ? 3 : 1; i > 0; i--) Finger(o, type == 4 ? Way[1] : Vector2.zero, type == 5 ? 2 : 1);
		}
	}

	[Fact]
	public void ShakeMeWantsTheGestureAskedBeforeTimeRunsOut() {
		Both(login => {
			ShakeMe game = Play<ShakeMe>("1022", () => Host.Objects(Root(typeof(CreateQuestions), typeof(EventTrigger), typeof(SensorController)).AddComponent<ShakeMe>()).gameObject, login);
			for (int i = 0; i < 2; i++) {
				Assert.True(PlayerLoop.RunUntil(() => Field<bool>(game, "canTrigger")));
				int type = Field<int>(game, "questionType");
				// Round 0 plays a wrong gesture: an up flick (type 4) for the tap-count types 1, 2
				// and 7, and a single tap (type 1) for every other type. Round 1 plays the gesture
				// the question asks for.
				Gesture(game.gameObject, i == 1 ? type : type == 1 || type == 2 || type == 7 ? 4 : 1);
				// The round is judged once canTrigger drops, and only then is the text read.
				Assert.True(PlayerLoop.RunUntil(() => !Field<bool>(game, "canTrigger")));
				Assert.Equal(i == 1 ? "GOOD!" : "BOOM!", game.questionText.text);
			}
			Scored(1, 1, 20);
		});
	}

	[Fact]
	public void CountFishWantsATapWhileTheTargetFishSwims() {
		Both(login => {
			CountFish game = Play<CountFish>("1023", () => {
				CountFish g = Root(typeof(EventTrigger)).AddComponent<CountFish>();
				g.fishPrefab = UI("Fish", null, typeof(Image), typeof(FishController));
				g.bubblePrefab = UI("Bubble", null, typeof(Image), typeof(BubbleController));
				g.add1Prefab = Host.Objects(Host.UI<Add1Text>("Add1", null)).gameObject;
				g.sprites = new List<Sprite>();
				g.grasses = Enumerable.Range(0, 3).Select(i => (RectTransform)UI("Grass" + i, g.transform).transform).ToList();
				Host.Objects(g).img.gameObject.AddComponent<Animation>();
				return g.gameObject;
			}, login);
			Func<int> swimming = () => Field<List<bool>>(game, "enterScreenCanClick").Count;	// target fish in the tank
			// A target fish that swims out untapped counts wrong too, so each tap is judged by what it adds.
			TrainResultController r = UnityEngine.Object.FindObjectOfType<TrainResultController>();
			// Reads the running correct and wrong totals, in that order.
			Func<int[]> counts = () => new[] { Host.Get<int>(r, "correctCount"), Host.Get<int>(r, "wrongCount") };
			// A tap with no target fish in the tank should show "?" and count wrong, and a tap
			// while one swims should show "+1" and count right.
			foreach (string shown in new[] { "?", "+1" }) {
				// Waits until taps are accepted and the tank holds target fish exactly when the
				// "+1" case needs them.
				Assert.True(PlayerLoop.RunUntil(() => Field<bool>(game, "canClick") && (swimming() > 0) == (shown == "+1")));
				int[] before = counts();
				Tap(game.gameObject);
				// The newest Add1Text is the one this tap made.
				Assert.Equal(shown, UnityEngine.Object.FindObjectsOfType<Add1Text>().Last().t.text);
				// Exactly one of the two totals must rise, and by one.
				Assert.Equal(shown == "+1" ? new[] { before[0] + 1, before[1] } : new[] { before[0], before[1] + 1 }, counts());
			}
		});
	}

	[Fact]
	public void OneBackWantsSameOneFeatureOrDifferentFromThePictureBefore() {
		Both(login => {
			OneBack game = Play<OneBack>("1026", () => {
				OneBack g = Root(typeof(CreateQuestions)).AddComponent<OneBack>();
				// Buttons 0, 1 and 2 answer same picture, one feature shared and different, in
				// that order.
				g.buttons = Many<Button>(3, g.transform).ToList();
				foreach (Button b in g.buttons) { b.gameObject.AddComponent<Kuang>(); UI("Text", b.transform, typeof(Text)); }
				Host.Objects(g).img.gameObject.AddComponent<Animation>();
				g.imgRec = g.img.rectTransform;
				g.imgRec1 = g.img1.rectTransform;
				return g.gameObject;
			}, login);
			string before = game.img.sprite.name;	// "onebackXY"
			Assert.True(PlayerLoop.RunUntil(() => Field<bool>(game, "isInMiddle")));
			string now = game.img.sprite.name;
			// Characters 7 and 8 are the two features after "oneback". For example, "oneback12"
			// after "oneback13" share feature 7, so the answer is 1; equal names give 0 and no
			// shared feature gives 2.
			int answer = now == before ? 0 : now[7] == before[7] || now[8] == before[8] ? 1 : 2;
			// (answer + 1) % 3 is always another button (0 to 1, 1 to 2, 2 to 0), so this click is
			// wrong.
			game.buttons[(answer + 1) % 3].Click();
			Assert.Equal("Swing1", game.img.GetComponent<Animation>().lastPlayed);
			Assert.True(PlayerLoop.RunUntil(() => Field<bool>(game, "isInMiddle")));
			game.buttons[answer].Click();
			Scored(1, 1, 20);
		});
	}

	[Fact]
	public void ShootArrowWantsTheArrowToHitTheTargetOfItsColour() {
		Both(login => {
			ShootArrow game = Play<ShootArrow>("1021", () => {
				ShootArrow g = Root().AddComponent<ShootArrow>();
				g.arrowController = UI("Arrow", g.transform, typeof(Image), typeof(BoxCollider2D)).AddComponent<ArrowController>();
				g.targetRec = (RectTransform)UI("Targets", g.transform).transform;
				g.target1 = (RectTransform)UI("target", g.targetRec, typeof(CircleCollider2D), typeof(Animation)).transform;	// colour 0
				g.target2 = (RectTransform)UI("target1", g.targetRec, typeof(CircleCollider2D), typeof(Animation)).transform;
				// target1 sits above the middle and target2 below it, so their order on y is
				// fixed.
				g.target1.anchoredPosition = Vector2.up * 50;
				g.target2.anchoredPosition = Vector2.down * 50;
				return Host.Objects(g).gameObject;
			}, login);
			RectTransform arrow = (RectTransform)game.arrowController.transform;
			for (int i = 0; i < 2; i++) {
				// The arrow flies down from the top (dir 0) or up from the bottom and meets the target on its side.
				var side = new[] { game.target1, game.target2 }.OrderBy(t => t.position.y);
				// Re-evaluated on each call: the higher target when dirIndex is 0, the lower one
				// otherwise.
				Func<Collider2D> met = () => (Field<int>(game, "dirIndex") == 0 ? side.Last() : side.First()).GetComponent<Collider2D>();
				// Round 0 is meant to miss and round 1 to hit, so the screen is clicked only when
				// the colour check would go the other way.
				if ((met().name == Field<string>(game, "tag")) != (i == 1)) game.GetComponent<EventTrigger>().OnPointerClick(new PointerEventData());
				// The contact is sent only once the arrow reaches the middle, where the targets
				// are met.
				Assert.True(PlayerLoop.RunUntil(() => arrow.anchoredPosition == Vector2.zero));
				// The contact the engine would report is delivered by hand, with the collider
				// met() names now.
				game.arrowController.SendMessage("OnTriggerEnter2D", met());
				// Two frames let the game judge the hit before the next round is read.
				PlayerLoop.RunFrames(2);
			}
			Assert.Equal("SquareShake", game.target1.GetComponent<Animation>().lastPlayed);
			Scored(1, 1, 20);
		});
	}

	[Fact]
	public void FoodLoverWantsTheFoodShownTheRoundBefore() {
		Launch();
		for (int i = 0; i < 10; i++) {
			// Registers the ten food prefabs food0 to food9, each showing the sprite of its own
			// path.
			string path = "PreLoad/Images/1035/food" + i;
			PlayerLoop.RegisterPrefab(path, () => { GameObject f = UI("Food", null, typeof(SpriteRenderer)); f.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(path); return f; });
		}
		FoodLover game = Play<FoodLover>("1035", () => {
			FoodLover g = Root().AddComponent<FoodLover>();
			g.foodPrefab = UI("Food", null, typeof(Image), typeof(EventTrigger), typeof(Animation), typeof(FoodsController));
			return g.gameObject;
		});
		FoodsController[] foods = UnityEngine.Object.FindObjectsOfType<FoodsController>();
		HashSet<int> seen = null;
		FoodsController wrong = null;
		for (int round = 0; round < 3; round++) {	// the opening food starts the game
			Assert.True(PlayerLoop.RunUntil(() => Field<bool>(game, "canClick")));
			// Round 0 taps any food to start. Round 1 picks a food absent the round before (wrong)
			// and round 2 one that was shown (right).
			FoodsController pick = round == 0 ? foods[0] : foods.First(f => seen.Contains(f.Index) == (round == 2));
			if (round == 1) wrong = pick;
			// Recorded before the tap, so the next round compares against the foods of this round.
			seen = new HashSet<int>(foods.Select(f => f.Index));
			Tap(pick.gameObject);
		}
		Assert.Equal("SquareShake", wrong.GetComponent<Animation>().lastPlayed);
		Scored(1, 1, 20);
	}

	[Fact]
	public void HappyGlassesWantsYesOrNoToWhatTheHintAsks() {
		Both(login => {
			HappyGlasses game = Play<HappyGlasses>("1013", () => {
				HappyGlasses g = Root().AddComponent<HappyGlasses>();
				g.images = Many<Image>(4, g.transform).ToList();
				foreach (Image i in g.images) i.gameObject.AddComponent<Animation>();
				g.texts = Many<Text>(2, g.transform).ToList();
				g.buttons = Many<Button>(2, g.transform).ToList();
				foreach (Button b in g.buttons) { b.gameObject.AddComponent<Kuang>(); UI("Text", b.transform, typeof(Text)); }
				g.girls = new[] { "smile", "plain" }.Select(n => Resources.Load<Sprite>("Images/1013/girl_" + n)).ToList();	// picture 0 is the yes one
				g.boys = new[] { "glasses", "plain" }.Select(n => Resources.Load<Sprite>("Images/1013/boy_" + n)).ToList();
				return Host.Objects(g).gameObject;
			}, login);
			Image face = null;
			for (int i = 0; i < 2; i++) {
				Assert.True(PlayerLoop.RunUntil(() => Field<bool>(game, "canClick")));
				// The girl question selects the girls' pictures, and any other hint the boys'.
				List<Sprite> asked = game.texts[0].text == "她在笑吗？" ? game.girls : game.boys;
				face = game.images.First(im => asked.Contains(im.sprite));
				// Index 0 in each list is the yes picture, so answer is 0 for yes and 1 for no,
				// matching buttons 0 and 1.
				int answer = asked.IndexOf(face.sprite);
				// Round 0 clicks the other button, 1 - answer, so it is the wrong one.
				game.buttons[i == 0 ? 1 - answer : answer].Click();
				if (i == 0) Assert.Equal("SquareShake", face.GetComponent<Animation>().lastPlayed);
			}
			Scored(1, 1, 20);
		});
	}
}
