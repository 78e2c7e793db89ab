using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// 题目生成器: the questions a game makes for itself when no server questions came, shaped by the
/// difficulty level (0-4, from the player's grade) and the count asked for. Each create method
/// refills questions and returns this generator.
/// </summary>
public class GridManagerNew
{
	public class Question
	{
		public int row;
		public int col;
		public int count;
		public float showTime;                                  //毫秒
		public int times;
		public int number;
		public int max;
		public int asc;
		public int result;
		public int win;
		public string index;
		public List<int> data = new List<int>();
		public List<JsonData> data2 = new List<JsonData>();
		public JsonData data3 = new JsonData();
	}

	public List<Question> questions = new List<Question>();

	private delegate Question Maker(int i);

	private GridManagerNew make(int count, Maker maker)
	{
		questions = new List<Question>();
		for (int i = 0; i < count; i++)
		{
			questions.Add(maker(i));
		}
		return this;
	}

	//3x3 for levels 0-1, 4x4 for 2-3, 5x5 for 4
	private static int side(int level)
	{
		return 3 + Mathf.Clamp(level, 0, 4) / 2;
	}

	//k different numbers of 0..n-1 in random order
	private static List<int> pick(int n, int k)
	{
		List<int> all = new List<int>();
		for (int i = 0; i < n; i++)
		{
			all.Add(i);
		}
		for (int i = 0; i < n; i++)
		{
			int j = Random.Range(i, n);
			int t = all[i];
			all[i] = all[j];
			all[j] = t;
		}
		return all.GetRange(0, Mathf.Min(k, n));
	}

	private static JsonData array(List<int> values, int add)
	{
		JsonData a = new JsonData();
		a.SetJsonType(JsonType.Array);
		foreach (int v in values)
		{
			a.Add(v + add);
		}
		return a;
	}

	//顺序点击、逆序点击、记忆矩阵: count squares of the grid, in the order they are shown
	public GridManagerNew createQuestions(int level, int count)
	{
		return make(count, i =>
		{
			Question q = new Question();
			q.row = q.col = side(level);
			q.count = Mathf.Min(3 + level, q.row * q.col - 1);
			q.showTime = 1000 + 250 * q.count;
			q.data = pick(q.row * q.col, q.count);
			return q;
		});
	}

	//旋转记忆: turns in the screen plane only
	public GridManagerNew createQuestionsForRotate(int level, int count)
	{
		return rotate(level, count, false);
	}

	//立体旋转记忆: flips about x and y as well
	public GridManagerNew createQuestionsForRotate3D(int level, int count)
	{
		return rotate(level, count, true);
	}

	private GridManagerNew rotate(int level, int count, bool flip)
	{
		string[] axes = { "z", "x", "y" };
		int[] turns = { 90, -90, 180 };
		return make(count, i =>
		{
			Question q = new Question();
			q.row = q.col = side(level);
			q.count = 3 + level / 2;
			q.showTime = 1500;
			q.times = 1 + level / 2;
			q.data3["axis"] = new JsonData();
			q.data3["rotate"] = new JsonData();
			for (int t = 0; t < q.times; t++)
			{
				string axis = axes[flip ? Random.Range(0, 3) : 0];
				q.data3["axis"].Add(axis);
				q.data3["rotate"].Add(axis == "z" ? turns[Random.Range(0, 3)] : 180);
			}
			q.data3["data"] = array(pick(q.row * q.col, q.count), 0);
			return q;
		});
	}

	//颜色计数: colour 1-8 of every square; max is the one colour seen most often
	public GridManagerNew createQuestionsForColorCount(int level, int count)
	{
		return make(count, i =>
		{
			Question q = new Question();
			q.row = q.col = side(level);
			List<int> colors = pick(8, Mathf.Min(2 + level, 6));
			while (true)
			{
				int[] seen = new int[9];
				q.data = new List<int>();
				for (int s = 0; s < q.row * q.col; s++)
				{
					q.data.Add(colors[Random.Range(0, colors.Count)] + 1);
					seen[q.data[s]]++;
				}
				q.max = 0;
				int ties = 0;
				for (int c = 1; c <= 8; c++)
				{
					if (seen[c] > seen[q.max]) { q.max = c; ties = 0; }
					else if (seen[c] == seen[q.max]) ties++;
				}
				if (ties == 0)
					return q;
			}
		});
	}

	//数字排序: count tiles {pos (1-based), val} to tap rising (asc 1) or falling (asc 0)
	public GridManagerNew createQuestionsForNumberOrder(int level, int count)
	{
		return make(count, i =>
		{
			Question q = new Question();
			q.row = q.col = side(level);
			q.asc = Random.Range(0, 2);
			q.count = 3 + level;
			List<int> pos = pick(q.row * q.col, q.count);
			List<int> val = pick(10 + 20 * level, q.count);
			for (int t = 0; t < q.count; t++)
			{
				JsonData d = new JsonData();
				d["pos"] = pos[t] + 1;
				d["val"] = val[t] + 1;
				q.data2.Add(d);
			}
			return q;
		});
	}

	//数字比较: each number equal to, above or below the one before (the game starts from 0)
	public GridManagerNew createQuestionsForNumberCompare(int level, int count)
	{
		int last = 0;
		return make(count, i =>
		{
			Question q = new Question();
			q.number = last = Random.Range(0, 3) == 0 ? last : Random.Range(0, 10 + 10 * level);
			return q;
		});
	}

	//石头剪刀布: hands 1-3, each beating the next (3 beats 1); win 1 asks for the hand that beats q,
	//win 0 for the one that loses to it; result is its button
	public GridManagerNew createQuestionsForRPS(int count)
	{
		return make(count, i =>
		{
			Question q = new Question();
			int hand = Random.Range(1, 4);
			q.win = Random.Range(0, 2);
			int answer = q.win == 1 ? (hand + 1) % 3 + 1 : hand % 3 + 1;
			List<int> c = pick(3, 3);
			q.result = c.IndexOf(answer - 1);
			q.data3["q"] = hand;
			q.data3["c"] = array(c, 1);
			return q;
		});
	}

	//符号填空: nums a ? b = c, symbol 0-3 (+ - × ÷) the only operator that holds
	public GridManagerNew createQuestionsForArtithmetic(int level, int count)
	{
		return make(count, i =>
		{
			while (true)
			{
				int a = Random.Range(1, 10 + 5 * level), b = Random.Range(1, 10), s = Random.Range(0, 4);
				if (s == 3)
					a *= b;
				int[] c = { a + b, a - b, a * b, a % b == 0 ? a / b : -1 };
				if (c[s] < 0 || System.Array.IndexOf(c, c[s]) != System.Array.LastIndexOf(c, c[s]))
					continue;
				Question q = new Question();
				q.data3["nums"] = array(new List<int> { a, b, c[s] }, 0);
				q.data3["symbol"] = s;
				return q;
			}
		});
	}

	//点击加法: count numbers {pos (1-based), num, answer} on the grid; the answer ones add up to target
	public GridManagerNew createQuestionForClickAddition(int level, int count)
	{
		return make(count, i =>
		{
			Question q = new Question();
			q.row = q.col = side(level);
			q.count = 5 + level;
			int answers = 2 + level / 2, target;
			List<int> pos = pick(q.row * q.col, q.count), nums = new List<int>();
			//drawn again until no other set of the shown numbers adds up to target
			do
			{
				nums.Clear();
				target = 0;
				for (int t = 0; t < q.count; t++)
				{
					nums.Add(Random.Range(1, 10));
					target += t < answers ? nums[t] : 0;
				}
			} while (sums(nums, target) > 1);
			q.data3["data"] = new JsonData();
			for (int t = 0; t < q.count; t++)
			{
				JsonData d = new JsonData();
				d["pos"] = pos[t] + 1;
				d["num"] = nums[t];
				d["answer"] = t < answers;
				q.data3["data"].Add(d);
			}
			q.data3["count"] = answers;
			q.data3["target"] = target;
			return q;
		});
	}

	//how many sets of the numbers add up to sum
	private static int sums(List<int> nums, int sum)
	{
		int[] ways = new int[sum + 1];
		ways[0] = 1;
		foreach (int n in nums)
		{
			for (int s = sum; s >= n; s--)
			{
				ways[s] += ways[s - n];
			}
		}
		return ways[sum];
	}

	//开心眼镜: type 0 asks if the girl smiles (picture index1), 1 if the boy wears glasses (index2);
	//picture 0 is the yes one and answer is the button, 0 yes, 1 no
	public GridManagerNew createQuestionForHappyGlasses(int count)
	{
		return make(count, i =>
		{
			Question q = new Question();
			int type = Random.Range(0, 2), girl = Random.Range(0, 2);
			q.data3["type"] = type;
			q.data3["index1"] = Random.Range(0, 2);
			q.data3["index2"] = Random.Range(0, 2);
			q.data3["answer"] = q.data3[type == 0 ? "index1" : "index2"];
			q.data3["girlindex"] = girl;
			q.data3["boyindex"] = 1 - girl;
			return q;
		});
	}

	//快速计算: the sum and four choices
	public GridManagerNew createQuestionForEasyCalculate(int level, int count)
	{
		return make(count, i =>
		{
			Question q = new Question();
			int a = Random.Range(1, 10 + 10 * level), b = Random.Range(1, 10 + 10 * level);
			List<int> options = new List<int> { a + b };
			while (options.Count < 4)
			{
				int o = a + b + Random.Range(-5, 6);
				if (o > 0 && !options.Contains(o))
					options.Insert(Random.Range(0, options.Count + 1), o);
			}
			q.data3["eqution"] = a + "+" + b;
			q.data3["answer"] = a + b;
			q.data3["data"] = array(options, 0);
			return q;
		});
	}

	//等式比较: answer 0 when equation1 is larger, 1 when equation2 is, 2 when equal
	public GridManagerNew createQuestionForEquationCompare(int level, int count)
	{
		return make(count, i =>
		{
			Question q = new Question();
			int v1, v2;
			q.data3["equation1"] = equation(level, -1, out v1);
			q.data3["equation2"] = equation(level, Random.Range(0, 3) == 0 ? v1 : -1, out v2);
			q.data3["answer"] = v1 > v2 ? 0 : v1 < v2 ? 1 : 2;
			return q;
		});
	}

	//a + b, a - b or a × b; with value >= 0 a sum of that value
	private static string equation(int level, int value, out int v)
	{
		int max = 10 + 10 * level, a = Random.Range(1, max), b = Random.Range(1, max);
		switch (value >= 0 ? 0 : Random.Range(0, 3))
		{
		case 0:
			if (value >= 0)
				a = value - (b = Random.Range(0, value + 1));
			v = a + b;
			return a + " + " + b;
		case 1:
			if (a < b) { int t = a; a = b; b = t; }
			v = a - b;
			return a + " - " + b;
		default:
			b = Random.Range(1, 10);
			v = a * b;
			return a + " × " + b;
		}
	}

	//真假颜色: does the top word (color1) name the ink of the bottom word (colorcode)? answer 0 yes, 1 no
	public GridManagerNew createQuestionForTrueColor(int count)
	{
		return make(count, i =>
		{
			Question q = new Question();
			int color1 = Random.Range(1, 5), ink = Random.Range(0, 2) == 0 ? color1 : Random.Range(1, 5);
			q.data3["color1"] = color1;
			q.data3["color2"] = Random.Range(1, 5);
			q.data3["colorcode"] = ink;
			q.data3["answer"] = ink == color1 ? 0 : 1;
			return q;
		});
	}

	//不踩白块: the coloured tile of a row, pos 0..col-1, and its colour (sprite 1 up)
	public GridManagerNew createQuestionForWhiteBlock(int level, int count, int col)
	{
		return make(count, i =>
		{
			Question q = new Question();
			q.data3["pos"] = Random.Range(0, col);
			q.data3["color"] = 1 + Random.Range(0, level + 1);
			return q;
		});
	}

	//红绿灯: the light 0-2, matching its pedal
	public GridManagerNew createQuestionForTrafficLight(int level, int count)
	{
		return make(count, i =>
		{
			Question q = new Question();
			q.number = Random.Range(0, 3);
			return q;
		});
	}

	//放风筝: colour 0 blue / 1 orange, where it points and where it flies (1 up, 2 right, 3 down, 4 left)
	public GridManagerNew createQuestionForKite(int level, int count)
	{
		return make(count, i =>
		{
			Question q = new Question();
			q.data3["color"] = Random.Range(0, 2);
			q.data3["point"] = Random.Range(1, 5);
			q.data3["direction"] = Random.Range(1, 5);
			return q;
		});
	}

	//旋转小球: the marked balls (0-5) and how the small wheel turns and fades
	public GridManagerNew createQuestionForRotateBall(int level, int count)
	{
		return make(count, i =>
		{
			Question q = new Question();
			q.data3["data"] = array(pick(6, 2 + level / 2), 0);
			q.data3["rotate"] = level > 0 && Random.Range(0, 2) == 0;
			q.data3["fade"] = level > 2 && Random.Range(0, 2) == 0;
			q.data3["rotateangle"] = 60 * Random.Range(-5, 6);
			q.data3["dir"] = Random.Range(0, 2) == 0 ? 1 : -1;
			q.data3["vel"] = 30 + 15 * level;
			q.data3["fadetime"] = 0.8;
			return q;
		});
	}

	//射箭: arrow colour 0/1, side 0/1, seconds to cross
	public GridManagerNew createQuestionForShootArrow(int level, int count)
	{
		return make(count, i =>
		{
			Question q = new Question();
			q.data3["color"] = Random.Range(0, 2);
			q.data3["dir"] = Random.Range(0, 2);
			q.data3["vel"] = 2.0 - 0.25 * level;
			return q;
		});
	}

	//数鱼: one target fish (colour, kind 0-6) for all groups; each group swims in together
	public GridManagerNew createQuestionForAquaria(int level, int count)
	{
		int color = Random.Range(0, 7), type = Random.Range(0, 7);
		return make(count, i =>
		{
			Question q = new Question();
			q.data3["targetcolor"] = color;
			q.data3["targettype"] = type;
			q.data3["fishes"] = new JsonData();
			for (int f = 1 + Random.Range(0, 2 + level / 2); f > 0; f--)
			{
				JsonData fish = new JsonData();
				int c = color, t = type, keep = Random.Range(0, 3) == 0 ? 3 : level > 1 ? Random.Range(0, 3) : 2;
				//3 the target; else higher levels keep its colour (0) or its kind (1)
				if (keep == 1 || keep == 2)
					c = (color + Random.Range(1, 7)) % 7;
				if (keep == 0 || keep == 2)
					t = (type + Random.Range(1, 7)) % 7;
				fish["color"] = c;
				fish["type"] = t;
				q.data3["fishes"].Add(fish);
			}
			q.data3["dir"] = Random.Range(0, 2);
			q.data3["move"] = Random.Range(0, Mathf.Min(level + 1, 3));
			q.data3["pos"] = Random.Range(0, 5);
			q.data3["vel"] = 5.0 - 0.5 * level;
			q.data3["waittime"] = 1.5 - 0.1 * level;
			return q;
		});
	}

	//摇一摇: the gesture 1-7 and the seconds to do it
	public GridManagerNew createQuestionForBomb(int level, int count)
	{
		return make(count, i =>
		{
			Question q = new Question();
			q.data3["type"] = Random.Range(1, 8);
			q.data3["countdowntime"] = 3.0 - 0.4 * level;
			return q;
		});
	}

	//猫狗吃食: the food (0 fish, 1 bone) falling to the cat and to the dog
	public GridManagerNew createQuestionForNomCat(int level, int count)
	{
		return make(count, i =>
		{
			Question q = new Question();
			q.data3["type1"] = Random.Range(0, 2);
			q.data3["type2"] = Random.Range(0, 2);
			q.data3["vel"] = 3.0 - 0.4 * level;
			q.data3["waittime"] = 1.5 - 0.2 * level;
			return q;
		});
	}

	//一步回溯: picture "xy" (two features 0-2): the same as the last, one feature changed, or both
	public GridManagerNew createQuestionForOneBack(int level, int count)
	{
		int x = Random.Range(0, 3), y = Random.Range(0, 3);
		return make(count, i =>
		{
			int k = Random.Range(0, 3);
			bool first = k == 2 || (k == 1 && Random.Range(0, 2) == 0);
			if (first)
				x = (x + Random.Range(1, 3)) % 3;
			if (k == 2 || (k == 1 && !first))
				y = (y + Random.Range(1, 3)) % 3;
			Question q = new Question();
			q.index = "" + x + y;
			return q;
		});
	}

	//独一无二: pairs of symbols and one unique, at cells 0-24 of the 5x5 board
	public GridManagerNew createQuestionForUniqueSymbols(int level, int count)
	{
		return make(count, i =>
		{
			Question q = new Question();
			int pairs = 2 + level;
			List<int> symbols = pick(10, pairs + 1), cells = pick(25, 2 * pairs + 1);
			q.data3.SetJsonType(JsonType.Array);
			for (int c = 0; c < cells.Count; c++)
			{
				JsonData d = new JsonData();
				d["symbol"] = symbols[(c + 1) / 2].ToString();
				d["isUnique"] = c == 0;
				d["pos"] = cells[c];
				q.data3.Add(d);
			}
			return q;
		});
	}

	//水果分类: one question whose data2 holds count pictures {img, question: {left, right}}; the two
	//sides grow up to three fruits each, and every picture belongs to one side
	public GridManagerNew createQuestionForFruit(int level, int count)
	{
		List<int> fruits = pick(6, 6);
		int left = 1, right = 1;
		Question q = new Question();
		for (int i = 0; i < count; i++)
		{
			if (i > 0 && i % (10 - level) == 0 && left + right < 6)
			{
				if (left <= right) left++; else right++;
			}
			JsonData d = new JsonData();
			d["question"] = new JsonData();
			d["question"]["left"] = array(fruits.GetRange(0, left), 0);
			d["question"]["right"] = array(fruits.GetRange(3, right), 0);
			int n = Random.Range(0, left + right);
			d["img"] = n < left ? fruits[n] : fruits[3 + n - left];
			q.data2.Add(d);
		}
		questions = new List<Question> { q };
		return this;
	}
}
