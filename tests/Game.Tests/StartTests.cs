/*
 * Checks that launching loads the shipped data into PlayerPrefs and fills LoginManager's option
 * lists. The grade list must have one entry per level in LevelData. The default user's nickname
 * and head image must be among the offered choices. The game list must resolve a game's name by
 * its id.
 */
using LitJson;
using UnityEngine;
using Xunit;

public class StartTests : SceneTest {
	[Fact]
	public void TheShippedDataFilesFillThePersonalListsAndTheDefaultUser() {
		Launch();
		LoginManager lm = LoginManager.GetInstance();
		Assert.Contains("保密", lm.genderlist);
		Assert.NotEmpty(lm.professionlist);
		Assert.NotEmpty(lm.educationlist);
		Assert.NotEmpty(lm.agelist);
		// gradelist holds one entry for each element of the "levels" array in LevelData.
		Assert.Equal(JsonMapper.ToObject(PlayerPrefs.GetString("LevelData"))["levels"].Count, lm.gradelist.Count);
		JsonData user = JsonMapper.ToObject(PlayerPrefs.GetString("DefaultUserData"));
		Assert.Contains((string)user["info"]["nickname"], lm.nicknamelist);
		Assert.Contains((string)user["info"]["headimguri"], lm.headimglist);
		Assert.True(PlayerPrefs.HasKey("DefaultPropertyData"));
		Assert.True(PlayerPrefs.HasKey("DefaultMessageData"));
		Assert.True(Global.GameList.ContainsKey("1008"));
		Assert.Equal(Global.GameList["1008"]["name"].ToString(), Global.getGameName("1008"));
	}
}
