// The mini-games played by touch, swipe, hold and the contacts the engine reports, in training: each reports
// what its code judges (TrainResultController's count) or, for the games that score nothing, shows what its
// code computes. The guide animation that comes before every game plays its steps in turn.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each game is built inside the callback given to Play along with its game id; the test then
/// drives it through direct event calls and PlayerLoop time instead of real input. Tests wrapped in
/// Both take a login argument and hand it on to Play, while the others call Launch first.
/// </summary>
public class PlayGameTests : TrainingTest {
	/// <summary>
	/// Reads a member by name through Host.Get, so a test can check game state such as result, q or
	/// win that the game does not otherwise expose.
	/// </summary>
	static T Field<T>(Component game, string name) { return Host.Get<T>(game, name); }
	static T[] All<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>(); }
	/// <summary>
	/// Only the position is set and y defaults to 0, so any handler that reads other pointer fields
	/// sees their defaults.
	/// </summary>
	static PointerEventData At(float x, float y = 0) { return new PointerEventData { position = new Vector2(x, y) }; }
	/// <summary>
	/// Calls the trigger handler directly through SendMessage, as if the engine had reported an
	/// overlap, with no physics step in between.
	/// </summary>
	static void Hit(Component o, Component other) { o.SendMessage("OnTriggerEnter2D", other); }
	/// <summary>
	/// Allows a distance of 0.01 so that float rounding in computed velocities does not fail the
	/// check; the message shows both vectors.
	/// </summary>
	static void Near(Vector2 want, Vector2 got) { Assert.True(Vector2.Distance(want, got) < 0.01f, want + " != " + got); }

	[Fact]
	public void RPSTaskWantsTheHandTheColourAsksFor() {
		Both(login => {
			RPSTask game = Play<RPSTask>("1008", () => {
				RPSTask g = UI("RPSTask", null).AddComponent<RPSTask>();
				g.answersImage = Many<Image>(3, g.transform).ToList();
				g.buttons = Many<Button>(3, g.transform).ToList();
				foreach (Button b in g.buttons) b.gameObject.AddComponent<Kuang>();
				return Host.Objects(g).gameObject;
			}, login);
			int result = Field<int>(game, "result"), q = Field<int>(game, "q");
			// The question sprite's name comes from win (0 gives the orange set, anything else the
			// blue) and q minus one; for example, win 0 and q 2 expect "orangerps1".
			Assert.Equal((Field<int>(game, "win") == 0 ? "orangerps" : "bluerps") + (q - 1), game.questionImage.sprite.name);
			// The button at index result is the right answer for this question.
			game.buttons[result].Click();
			// Running 0.3 s lets the game move on to the next question before the second click,
			// which is why result is read again below.
			PlayerLoop.Run(0.3f);
			// (result + 1) % 3 never equals result, so this click is always wrong; for example,
			// result 2 clicks button 0.
			game.buttons[(Field<int>(game, "result") + 1) % 3].Click();
			Scored(1, 1, 5);
			Assert.Equal(1, Field<int>(game, "questionIndex"));
		});
	}

	[Fact]
	public void NomCatWantsTheAnimalHeldForItsOwnFoodAndLetGoForTheOther() {
		Both(login => {
			NomCat game = Play<NomCat>("1017", () => {
				NomCat g = UI("NomCat", null, typeof(CreateQuestions)).AddComponent<NomCat>();
				g.FoodObject = UI("Food", null, typeof(Image), typeof(BoxCollider2D), typeof(BoneFishController));
				foreach (string n in new[] { "cat", "dog" }) UI(n, g.transform, typeof(Image), typeof(Animation), typeof(EventTrigger), typeof(BoxCollider2D), typeof(CatDogController));
				g.catRec = (RectTransform)g.transform.Find("cat");
				g.dogRec = (RectTransform)g.transform.Find("dog");
				return g.gameObject;
			}, login);
			// The cat's food first, rightly held or let go; then the dog's, wrongly.
			for (int i = 0; i < 2; i++) {
				// Takes the first food found; the frame run at the end of each round lets the game
				// replace it.
				BoneFishController food = All<BoneFishController>()[0];
				RectTransform animal = i == 0 ? game.catRec : game.dogRec;
				// A pointer-down on the animal stands for holding it. Round 0 holds the cat only
				// for fish (right either way). Round 1 is inverted: the dog is held unless the
				// food is a bone, so a bone is let go and any other food is held, which is wrong
				// both ways.
				if ((food.FoodType == (i == 0 ? "fish" : "bone")) == (i == 0)) animal.GetComponent<EventTrigger>().OnPointerDown(At(0));
				// The food then touches the animal's collider, which is when the game judges the
				// hold.
				Hit(food, animal.GetComponent<BoxCollider2D>());
				PlayerLoop.RunFrames(1);
			}
			Scored(1, 1, 5);
			// The wrong answer on the dog plays its shake animation.
			Assert.Equal("SquareShake", game.dogRec.GetComponent<Animation>().lastPlayed);
		});
	}

	// The two sides of FruitController, three icons each.
	static RectTransform[] Side(Transform parent, string name) {
		// The icons are named name0 to name2 and carry Image and Animation, which the setup splits
		// into parallel recs, images and anims lists in the same order.
		return Enumerable.Range(0, 3).Select(i => (RectTransform)UI(name + i, parent, typeof(Image), typeof(Animation)).transform).ToArray();
	}

	[Fact]
	public void FruitControllerWantsTheFrontPictureSentToTheSideThatHoldsIt() {
		Both(login => {
			FruitController game = Play<FruitController>("1028", () => {
				FruitController g = UI("Fruit", null, typeof(CreateQuestions), typeof(EventTrigger)).AddComponent<FruitController>();
				g.fruitPrefab = UI("Picture", null, typeof(Image), typeof(Animation), typeof(Fruit));
				g.fruitPrefab.GetComponent<Fruit>().img = g.fruitPrefab.GetComponent<Image>();
				RectTransform[] left = Side(g.transform, "Left"), right = Side(g.transform, "Right");
				g.leftRecs = left.ToList(); g.leftImages = left.Select(r => r.GetComponent<Image>()).ToList(); g.leftAnims = left.Select(r => r.GetComponent<Animation>()).ToList();
				g.rightRecs = right.ToList(); g.rightImages = right.Select(r => r.GetComponent<Image>()).ToList(); g.rightAnims = right.Select(r => r.GetComponent<Animation>()).ToList();
				return Host.Objects(g).gameObject;
			}, login);
			EventTrigger panel = game.GetComponent<EventTrigger>();
			for (int i = 0; i < 2; i++) {
				// The picture in front is the one with the smallest Position.z.
				Fruit front = All<Fruit>().OrderBy(f => f.Position.z).First();
				bool left = game.leftImages.Any(im => im.sprite == front.Sprite);
				// The picture's sprite must be on exactly one side, so left tells which side holds
				// it.
				Assert.NotEqual(left, game.rightImages.Any(im => im.sprite == front.Sprite));
				// x 0 taps the left edge and Screen.width the right. Round 0 taps the side holding
				// the picture; round 1 taps the other. For example, a left picture in round 1
				// gives left == false, so the tap lands on the right.
				panel.OnPointerDown(At(left == (i == 0) ? 0 : Screen.width));
				PlayerLoop.Run(0.3f);
				// Only the wrong send in round 1 plays the swing animation on the picture.
				if (i == 1) Assert.Equal("1028Swing", front.GetComponent<Animation>().lastPlayed);
			}
			Scored(1, 1, 5);
		});
	}

	// RotateBallController's wheels: six balls on each.
	static BallController[] Balls(Transform wheel) {
		// Six balls, each with an Image and a BallController, are placed under the wheel in index
		// order.
		return Enumerable.Range(0, 6).Select(i => UI("Ball" + i, wheel, typeof(Image), typeof(BallController)).GetComponent<BallController>()).ToArray();
	}

	[Fact]
	public void RotateBallControllerWantsTheBallsMarkedOnTheSmallWheel() {
		Both(login => {
			RotateBallController game = Play<RotateBallController>("1020", () => {
				RotateBallController g = UI("RotateBall", null).AddComponent<RotateBallController>();
				g.keyImage = UI("Key", g.transform, typeof(Image), typeof(Animation)).GetComponent<Image>();
				g.smallController = Host.Script<RotateBallControllerSmall>("Small", g.transform);
				g.smallController.gameObject.AddComponent<Animation>();
				g.smallController.ballControllers = Balls(g.smallController.parentRec).ToList();
				g.smallController.recs = g.smallController.ballControllers.Select(b => (RectTransform)b.transform).ToList();
				g.smallController.images = g.smallController.ballControllers.Select(b => b.GetComponent<Image>()).ToList();
				Host.Objects(g).ballControllers = Balls(g.parentRec).ToList();
				g.recs = g.ballControllers.Select(b => (RectTransform)b.transform).ToList();
				return g.gameObject;
			}, login);
			// The colour the small wheel's marked balls carry; the big wheel's balls with the same
			// indices are the ones to pick.
			Color marked = new Color32(0x26, 0xb5, 0xc4, 0xff);
			for (int i = 0; i < 2; i++) {
				// Waits until the big wheel accepts pointer-enter again, which it does at the
				// start of each round.
				Assert.True(PlayerLoop.RunUntil(() => game.ballControllers[0].canPointEnter));
				var shown = Enumerable.Range(0, 6).Where(b => game.smallController.images[b].color == marked).ToList();
				// OrderBy puts false keys first and is stable. In round 0 the key is false for
				// shown balls, so exactly the shown indices are entered. In round 1 the unshown
				// ones come first, so the same number of wrong balls are entered. For example,
				// shown {1, 4} enters 1 and 4, then 0 and 2.
				foreach (int b in Enumerable.Range(0, 6).OrderBy(b => shown.Contains(b) == (i == 1)).Take(shown.Count))
					game.ballControllers[b].GetComponent<EventTrigger>().OnPointerEnter(At(0));
			}
			Scored(1, 1, 5);
			// The wrong round shakes the key.
			Assert.Equal("KeyShakeColor", game.keyImage.GetComponent<Animation>().lastPlayed);
		});
	}

	[Fact]
	public void CatchButterflyScoresTheFirstCatchOfAButterflyAndNotASecond() {
		Launch();
		CatchButterfly game = Play<CatchButterfly>("1024", () => {
			CatchButterfly g = UI("CatchButterfly", null).AddComponent<CatchButterfly>();
			// Host.Set returns its target, so the two calls chain: shots travel at 500 and the
			// shooter waits 0.5 s between them.
			Host.Set(Host.Set(g, "SHOOTSPEED", 500f), "SHOOTWAITTIME", 0.5f);
			Butterfly b = UI("Butterfly", null, typeof(Image), typeof(BoxCollider2D), typeof(Animator)).AddComponent<Butterfly>();
			b.SymbolPrefab = UI("Symbol", null, typeof(Image), typeof(ButterflySymbol));
			g.ButterflyPrefabBlue = Host.Objects(b).gameObject;
			g.DragonflyPrefab = Host.Objects(UI("Dragonfly", null, typeof(Image)).AddComponent<Dragonfly>()).gameObject;
			NetShooter shooter = Host.Script<NetShooter>("Shooter", g.transform);
			shooter.NetPrefab = UI("Net", null, typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(NetController));
			return g.gameObject;
		});
		Butterfly butterfly = All<Butterfly>()[0];
		for (int i = 0; i < 2; i++) {
			Tap(butterfly.gameObject);
			// Single asserts that one net exists; the 0.6 s wait at the end of each round lets the
			// earlier one go.
			NetController net = All<NetController>().Single();
			// Net speed scales with the panel's width against 640; for example, a 1280-wide panel
			// gives 500 × 1280 / 640 = 1000. The check allows 3 decimal places.
			Assert.Equal(500f * game.GetComponent<RectTransform>().rect.width / 640f, net.GetComponent<Rigidbody2D>().velocity.magnitude, 3);
			Hit(net, butterfly.GetComponent<BoxCollider2D>());
			// The newest symbol marks the first catch of this butterfly right and the second
			// wrong.
			Assert.Equal(i == 0 ? "right" : "wrong", All<ButterflySymbol>().Last().GetComponent<Image>().sprite.name);
			// 0.6 s is longer than the 0.5 s wait set above, so the next tap can shoot.
			PlayerLoop.Run(0.6f);
		}
		Scored(1, 1, 5);
	}

	[Fact]
	public void ClockControllerFiresTheBurningClockAndSetsTheClockItsBallReachesOnFire() {
		Launch();
		ClockController game = Play<ClockController>("1029", () => {
			// The game's panel, named by its id, under the prefab's root: the clocks look it up by that name.
			GameObject root = UI("ClockGame", null);
			ClockController g = UI("1029", root.transform, typeof(EventTrigger), typeof(BoxCollider2D)).AddComponent<ClockController>();
			Clock clock = UI("Clock", null, typeof(Image), typeof(BoxCollider2D)).AddComponent<Clock>();
			clock.arrowRec = (RectTransform)UI("Arrow", clock.transform, typeof(Image)).transform;
			clock.ballRec = (RectTransform)UI("Ball", clock.transform, typeof(CircleCollider2D), typeof(Rigidbody2D)).transform;
			g.clockPrefab = clock.gameObject;
			Host.Objects(g);
			return root;
		});
		// Reads the game's private list anew on each call, so removals and additions show up.
		Func<Clock[]> clocks = () => Field<System.Collections.Generic.List<Clock>>(game, "clocks").ToArray();
		Clock first = clocks()[0], next = clocks()[1];
		// At the start only the front clock is on fire.
		Assert.Equal(new[] { true, false }, new[] { first.isOnFire, next.isOnFire });
		game.GetComponent<EventTrigger>().OnPointerDown(At(0));
		// The ball leaves along the arrow's up direction at the clock's shootSpeed.
		Near(first.arrowRec.rotation * Vector3.up * first.shootSpeed, first.ballRec.GetComponent<Rigidbody2D>().velocity);
		Assert.False(first.GetComponent<Image>().enabled);
		// Delivers the ball's collision to the next clock as if the engine had reported it.
		next.SendMessage("OnCollisionEnter2D", new Collision2D(first.ballRec.GetComponent<CircleCollider2D>()));
		// Destroyed objects compare equal to null only after the frame ends, so two frames pass
		// before the checks.
		PlayerLoop.RunFrames(2);
		Assert.True(first == null && next.isOnFire && next.sprite == game.sp);
		// The clock that was hit moves to the front of the list.
		Assert.Equal(next, clocks()[0]);
		// A ball that leaves the panel ends its clock as a hit does.
		game.GetComponent<EventTrigger>().OnPointerDown(At(0));
		// The ball's collider leaving the panel's trigger ends the clock without a hit.
		game.SendMessage("OnTriggerExit2D", next.ballRec.GetComponent<CircleCollider2D>());
		PlayerLoop.RunFrames(2);
		// The list is refilled to two clocks, with the new front clock on fire; neither ending
		// scores anything.
		Assert.True(next == null && clocks()[0].isOnFire && clocks().Length == 2);
		Scored(0, 0, 0);
		Ended(game);
	}

	[Fact]
	public void DoubleJuggleCountsABallKeptUpAndTakesOneOffForABallLostDownToZero() {
		Launch();
		// The particle is loaded from this resource path, so a stand-alone object with a
		// ParticleSystem is registered there.
		PlayerLoop.RegisterPrefab("PreLoad/Prefabs/JuggleParticle", () => UI("JuggleParticle", null, typeof(ParticleSystem)));
		DoubleJuggle game = Play<DoubleJuggle>("1032", () => {
			GameObject root = UI("JuggleGame", null);
			DoubleJuggle g = UI("1032", root.transform, typeof(EventTrigger)).AddComponent<DoubleJuggle>();
			g.padPrefab = UI("Pad", null, typeof(Image), typeof(BoxCollider2D));
			g.ballPrefab = UI("Ball", null, typeof(Image), typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(JuggleBall));
			g.cols = Many<BoxCollider2D>(3, g.transform).ToList();
			Host.Objects(g);
			return root;
		});
		EventTrigger panel = game.GetComponent<EventTrigger>();
		// Three pointer-ups in the middle of the screen leave only two pads, checked through the
		// names Instantiate gives clones.
		for (int i = 0; i < 3; i++) panel.OnPointerUp(At(Screen.width / 2));
		Assert.Equal(2, All<BoxCollider2D>().Count(c => c.name == "Pad(Clone)"));
		JuggleBall ball = All<JuggleBall>().Single();
		// A bounce on a pad sets the ball's speed to its speed field and adds one to the score.
		ball.SendMessage("OnCollisionEnter2D", new Collision2D(All<BoxCollider2D>().First(c => c.name == "Pad(Clone)")));
		Assert.Equal(ball.speed, ball.GetComponent<Rigidbody2D>().velocity.magnitude, 3);
		Assert.Equal("1", game.scoreText.text);
		// The third side collider counts as the ball being lost, which takes one point off.
		Hit(ball, game.cols[2]);
		Assert.Equal("0", game.scoreText.text);
		// The lost ball is removed and exactly one new ball replaces it.
		Assert.True(PlayerLoop.RunUntil(() => ball == null && All<JuggleBall>().Length == 1));
		Hit(All<JuggleBall>()[0], game.cols[2]);
		// A loss at zero keeps the score at 0 rather than going negative.
		Assert.Equal("0", game.scoreText.text);
		Assert.Single(All<ParticleSystem>());
	}

	[Fact]
	public void OkeyFlingsABallAlongTheDragAndTheBallRemovesWhatItHits() {
		Launch();
		Okey game = Play<Okey>("1034", () => {
			Okey g = UI("Okey", null, typeof(EventTrigger)).AddComponent<Okey>();
			g.ballPrefab = UI("Ball", null, typeof(Image), typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(OkeyBall));
			return g.gameObject;
		});
		// Input.mousePosition is set alongside each event's position, so the drag reads the same
		// points either way.
		Input.mousePosition = new Vector3(100, 100);
		game.GetComponent<EventTrigger>().OnPointerDown(At(100, 100));
		Input.mousePosition = new Vector3(130, 140);
		game.GetComponent<EventTrigger>().OnPointerUp(At(130, 140));
		OkeyBall ball = game.GetComponentInChildren<OkeyBall>();
		// The drag runs from (100, 100) to (130, 140), which is (30, 40); the ball's velocity is
		// 0.8 of that: 30 × 0.8 = 24 and 40 × 0.8 = 32.
		Near(new Vector2(24, 32), ball.GetComponent<Rigidbody2D>().velocity);
		BoxCollider2D block = UI("Block", game.transform, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
		ball.SendMessage("OnCollisionEnter2D", new Collision2D(block));
		PlayerLoop.Run(0.2f);
		// The block was destroyed by the hit, so Unity's equality reports it as null.
		Assert.True(block == null);
		Scored(0, 0, 0);
	}

	// A guide step: its time and actions, on an object named after it.
	static AnimateStep Step(Transform guide, string name, float time, Action_Move move = null, Action_Message say = null) {
		// The step's object is named after it, which is how actionsteps finds it; move and say are
		// added only when given.
		AnimateStep step = Host.UI<AnimateStep>(name, guide);
		step.actiontime = time;
		if (move != null) step.moveaction.Add(move);
		if (say != null) step.messageaction.Add(say);
		return step;
	}

	[Fact]
	public void TheGuideIsPreparedThenPlaysItsStepsInTurnBeforeTheStart() {
		Launch();
		// The guide is loaded from a path that ends in the game id, which matches the trainID set
		// below.
		PlayerLoop.RegisterPrefab("Prefabs/GameGuideAnimationPrefabs/Animation_1008", () => {
			GameGuideAnimation g = UI("Guide", null).AddComponent<GameGuideAnimation>();
			GameObject[] hand = { UI("Hand", g.transform) }, tip = { UI("Tip", g.transform, typeof(Text)) };
			// The prepare step is set on its own field and is not listed in actionsteps.
			g.preparestep = Step(g.transform, "prepare", 0, new Action_Move { actionobjs = hand }, new Action_Message { actionobjs = tip, message = "看好了" });
			Step(g.transform, "point", 1, new Action_Move { actionobjs = hand, moveto = new Vector2(0.5f, 0) });
			Step(g.transform, "say", 0.5f, null, new Action_Message { actionobjs = tip, message = "点这里" });
			// Comma-separated names of the child steps, played in this order after the prepare
			// step.
			g.actionsteps = "point,say";
			return g.gameObject;
		});
		PlayerPrefs.SetString("trainID", "1008");
		sm.ToBeginTrainingPage();
		GameGuideAnimation guide = null;
		Assert.True(PlayerLoop.RunUntil(() => (guide = UnityEngine.Object.FindObjectOfType<GameGuideAnimation>()) != null));
		// Two frames let the prepare step set the tip text and start the hand moving.
		PlayerLoop.RunFrames(2);
		RectTransform hand = (RectTransform)guide.transform.Find("Hand");
		Text tip = guide.GetComponentInChildren<Text>();
		Assert.Equal("看好了", tip.text);
		// moveto x 0.5 ends at 50 (checked below), so partway through the 1 s move the hand is
		// strictly between 0 and 50.
		Assert.InRange(hand.anchoredPosition.x, 0.01f, 49.99f);
		// The say step runs only after the point step's 1 s has passed, so waiting for its text
		// also waits for the move to end.
		Assert.True(PlayerLoop.RunUntil(() => tip.text == "点这里"));
		Assert.Equal(new Vector2(50, 0), hand.anchoredPosition);
	}
}
