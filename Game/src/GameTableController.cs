/*
 * Builds the game table from the games array of the first GameData broadcast; later broadcasts do
 * not rebuild it. The order is reversed, so games [a, b, c] reach Table.Init as [c, b, a].
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class GameTableController : MonoBehaviour {
    private bool inited = false;
    void Awake()
    {
        BroadcastManager.GetInstance().register(name, "GameData", creattable);
    }

    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister(name, "GameData");
    }

    void creattable(JsonData data)
    {
        List<JsonData> l = new List<JsonData>();
        for(int i = 0; i < data["games"].Count; i++)
            l.Add(data["games"][i]);
        if (!inited) {
            l.Reverse();
            GetComponent<Table>().Init(l);
            inited = true;
        }
    }
}
