/*
 * Shows a game's name and guide animation on a "setGameInfo" broadcast and removes that animation
 * on "setGameInfoActive". obj carries the spawned instance from the first handler to the second.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class GameInfoController : MonoBehaviour
{
    public Image infoImage;
    public Text infoName;
    private GameObject obj;

    private void Awake()
    {
        BroadcastManager.GetInstance().register(this.GetType().Name, "setGameInfo", setGameInfo);
        BroadcastManager.GetInstance().register(this.GetType().Name, "setGameInfoActive", setImageActive);
    }

    private void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister(this.GetType().Name, "setGameInfo");
        BroadcastManager.GetInstance().unregister(this.GetType().Name, "setGameInfoActive");
    }
    void setGameInfo(JsonData data)
    {
        if (data!=null)
        {
            string gameid = data["gmid"].ToString();
            infoName.text = Global.getGameName(gameid);
            // The prefab path is built from gmid, e.g. gmid "12" loads
            // Prefabs/GameGuideAnimationPrefabs/Animation_12.
            obj = Instantiate((GameObject)(Resources.Load("Prefabs/GameGuideAnimationPrefabs/Animation_" + gameid)));
            // Passing false keeps the prefab's local layout instead of its world position.
            obj.transform.SetParent(infoImage.transform, false);
        }
    }

    void setImageActive(JsonData data)
    {
        Destroy(obj);
    }
}
