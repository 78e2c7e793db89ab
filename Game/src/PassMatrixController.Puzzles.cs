using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The puzzles of the PASS matrices: what neither half holds. A puzzle (id 1..27) is a 3x3 matrix of
/// figures whose last one is asked for, with choicenumber figures to choose from. A figure is a list of
/// symbol values, one per cell of an n x n grid (GetLocate_n); value v draws the segments of line list
/// (v + id) % 7 in its cell. Each row starts from its own random figure and each step right applies the
/// puzzle's rule: ids 1-9 map every value by one changerule (2x2 grid, values 0-3), ids 10-18 apply the
/// ChangeEffect modes of GetRandomModeOrder (3x3 grid, values 0-2), ids 19-27 map by a changerule and then
/// turn the ring of the 4x4 grid with one of ChangeEffect modes 0-4. Each other choice is the figure
/// before the "?" stepped by another rule drawn the same way, so the answer looks like any of them (after
/// 100 such draws, as when that figure is all one value, a drawn figure with one cell changed).
/// </summary>
public partial class PassMatrixController : AssessmentTest
{
	const int choicenumber = 6;
	/// <summary>
	/// 线条图形的点（单位方格内，inspector）：posline0-4 fan out from their first point, posline5 holds 4
	/// and posline6 20 segments as point pairs.
	/// </summary>
	public Vector2[] posline0, posline1, posline2, posline3, posline4, posline5, posline6;
	List<Segment> listline0 = new List<Segment>(), listline1 = new List<Segment>(), listline2 = new List<Segment>(),
		listline3 = new List<Segment>(), listline4 = new List<Segment>(), listline5 = new List<Segment>(), listline6 = new List<Segment>();
	List<List<int>> changerule = new List<List<int>>();
	string assessed;
	int problemnumber;

	/// <summary>
	/// The matrix's 9 figure areas (the last shows "?") and the choice buttons' figure areas.
	/// </summary>
	public List<RectTransform> cells = new List<RectTransform>();
	public List<RectTransform> choices = new List<RectTransform>();

	public override JsonData CreatQuestion(int index, int mode)
	{
		if (changerule.Count == 0)
		{
			InitLineList();
			ChangeRule();
		}
		int grid = mode <= 9 ? 4 : (mode <= 18 ? 9 : 16);
		int values = grid == 9 ? 3 : 4;
		clockwise = grid == 4 ? new int[] { 0, 1, 3, 2 } : (grid == 9 ? new int[] { 0, 1, 2, 5, 8, 7, 6, 3 } : new int[] { 0, 1, 2, 3, 7, 11, 15, 14, 13, 12, 8, 4 });
		List<int> rule, modes;
		DrawRule(grid, out rule, out modes);

		JsonData q = new JsonData();
		q["matrixid"] = mode;
		q["grid"] = grid;
		q["rule"] = rule == null ? "none" : Global.ArrayToString(rule);
		q["modes"] = Global.ArrayToString(modes);
		q["matrix"] = new JsonData();
		List<int> figure = null, before = null;
		for (int i = 0; i < 9; i++)
		{
			if (i % 3 == 0)
			{
				figure = new List<int>();
				for (int j = 0; j < grid; j++)
				{
					figure.Add(Random.Range(0, values));
				}
			}
			else
			{
				before = figure;
				figure = Step(figure, rule, modes);
			}
			if (i < 8)
			{
				q["matrix"].Add(Global.ArrayToString(figure));
			}
		}

		//答案与别的规则给出的干扰项
		List<string> options = new List<string> { Global.ArrayToString(figure) };
		for (int tries = 0; options.Count < choicenumber; tries++)
		{
			List<int> otherrule, othermodes;
			DrawRule(grid, out otherrule, out othermodes);
			List<int> other = Step(before, otherrule, othermodes);
			if (tries >= 100)
			{
				int cell = Random.Range(0, grid);
				other[cell] = (other[cell] + Random.Range(1, values)) % values;
			}
			if (!options.Contains(Global.ArrayToString(other)))
			{
				options.Add(Global.ArrayToString(other));
			}
		}
		int answer = Random.Range(0, choicenumber);
		string right = options[0];
		options.RemoveAt(0);
		options.Insert(answer, right);
		q["choices"] = new JsonData();
		foreach (string o in options)
		{
			q["choices"].Add(o);
		}
		q["answer"] = answer;

		JsonData ques = new JsonData();
		ques["problemnumber"] = index;
		ques["assessed"] = "yes";
		ques["question"] = new JsonData();
		ques["question"].Add(q);
		return ques;
	}

	/// <summary>
	/// A rule as the grid's puzzles take it: a changerule (2x2, 4x4; none for 3x3) and the ChangeEffect modes.
	/// </summary>
	void DrawRule(int grid, out List<int> rule, out List<int> modes)
	{
		rule = grid == 9 ? null : changerule[Random.Range(0, changerule.Count)];
		modes = grid == 9 ? GetRandomModeOrder() : new List<int>();
		if (grid == 16)
		{
			modes.Add(Random.Range(0, 5));
		}
	}

	/// <summary>
	/// One step right: every value mapped by the rule, then the modes in turn.
	/// </summary>
	List<int> Step(List<int> figure, List<int> rule, List<int> modes)
	{
		List<int> next = new List<int>();
		foreach (int v in figure)
		{
			next.Add(rule == null ? v : rule[v]);
		}
		foreach (int m in modes)
		{
			next = ChangeEffect(next, m);
		}
		return next;
	}

	public override IEnumerator ShowSingleQuestion(JsonData data)
	{
		int grid = (int)data["grid"];
		int symbol = (int)data["matrixid"];
		for (int i = 0; i < cells.Count; i++)
		{
			DrawFigure(cells[i], i < data["matrix"].Count ? data["matrix"][i].ToString() : string.Empty, grid, symbol);
		}
		for (int i = 0; i < choices.Count; i++)
		{
			DrawFigure(choices[i], data["choices"][i].ToString(), grid, symbol);
		}

		// -1 until a choice button sets its index
		choosed = -1;
		reactiontime = 0;
		while (choosed == -1)
		{
			reactiontime += Time.deltaTime * 1000;
			yield return null;
		}
		string correct = choosed == (int)data["answer"] ? "yes" : "no";
		if (correct == "yes")
		{
			correctnumber++;
			correcttime += reactiontime;
			score += 150f / totalquenumber;
		}
		data["choice"] = choosed;
		data["correct"] = correct;
		data["choiceduration"] = (int)reactiontime;
		RecordOperate(data);
		yield return null;
	}

	/// <summary>
	/// Draws a figure ("v;v;...", empty for none) in the area: the symbol's segments, each a thin image
	/// inside the cell's corner-encoded rect.
	/// </summary>
	void DrawFigure(RectTransform area, string figure, int grid, int symbol)
	{
		foreach (Transform child in area)
		{
			Destroy(child.gameObject);
		}
		List<Segment>[] lines = { listline0, listline1, listline2, listline3, listline4, listline5, listline6 };
		List<int> values = Global.StringArrayToIntArray(Global.StringToArray(figure));
		for (int i = 0; i < values.Count; i++)
		{
			Rect rt = grid == 4 ? GetLocate_4(i) : (grid == 9 ? GetLocate_9(i) : GetLocate_16(i));
			foreach (Segment s in lines[(values[i] + symbol) % 7])
			{
				Vector2 a = new Vector2(Mathf.Lerp(rt.x, rt.width, s.startpoint.x), Mathf.Lerp(rt.y, rt.height, s.startpoint.y));
				Vector2 b = new Vector2(Mathf.Lerp(rt.x, rt.width, s.endpoint.x), Mathf.Lerp(rt.y, rt.height, s.endpoint.y));
				Vector2 d = Vector2.Scale(b - a, area.rect.size);
				RectTransform line = (RectTransform)new GameObject("line", typeof(RectTransform), typeof(Image)).transform;
				line.SetParent(area, false);
				line.anchorMin = line.anchorMax = (a + b) / 2;
				line.sizeDelta = new Vector2(d.magnitude, Global.dp2px(1));
				line.localEulerAngles = new Vector3(0, 0, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg);
			}
		}
	}
}
