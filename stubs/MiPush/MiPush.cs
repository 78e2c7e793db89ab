// Stand-in for the MiPush push plugin's Unity API (global namespace): records the alias the app registers.
using UnityEngine;

public static class MiPush
{
	public static string Alias { get; private set; }

	public static void setAlias(string alias)
	{
		Alias = alias;
		Debug.Log("MiPush setAlias: " + alias);
	}
}
