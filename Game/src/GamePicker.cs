/*
 * Spawns a game prefab under this object and removes it again, driven by two messages registered
 * with BroadcastManager. setGame loads a prefab named by the message's gameID from the GamePrefabs
 * resource folder and parents it here. removeGame destroys the first child. Handlers are
 * registered in Awake and unregistered in OnDestroy, so messages reach it only while this object
 * exists.
 */
using UnityEngine;

public class GamePicker : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        BroadcastManager.GetInstance().register("GamePicker", "setGame", setGame);
        BroadcastManager.GetInstance().register("GamePicker", "removeGame", removeGame);
	}

    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister("GamePicker", "setGame");
        BroadcastManager.GetInstance().unregister("GamePicker", "removeGame");
    }

    void setGame(LitJson.JsonData data)
    {
        if(data != null)
        {
            string gameID = data["gameID"].ToString();
            if (!string.IsNullOrEmpty(gameID))
            {
                GameObject prefabgame = Resources.Load<GameObject>("Prefabs/GamePrefabs/" + gameID);
                GameObject gamesObject = Object.Instantiate(prefabgame) as GameObject;
                // Passing false keeps the prefab's local position, rotation and scale rather than
                // its world pose, so it lays out relative to this parent.
                gamesObject.transform.SetParent(this.transform, false);
            }
            else
            {
                Utils.print(LogLevel.DEBUG, "Game prefab doesn't exist");
            }
        }
    }

    void removeGame(LitJson.JsonData data)
    {
        // Only the first child is destroyed. With two games spawned, one removeGame leaves the
        // second in place.
        if (this.transform.childCount > 0)
        {
            GameObject child = transform.GetChild(0).gameObject;
            if (child != null)
            {
                GameObject.Destroy(child);
            }
        }
    }
}
