/// <summary>
/// Shared names of the gesture games: the question types of 摇一摇 (ShakeMe), numbered as the
/// question data and its prompts number them.
/// </summary>
public class TrueColorAssets
{
	public enum QuestionType
	{
		单击 = 1,
		双击 = 2,
		摇晃 = 3,
		滑动 = 4,
		捏合 = 5,
		不动 = 6,
		三连击 = 7
	}
}
