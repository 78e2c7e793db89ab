/*
 * On Awake, loads every asset under a Resources "Prefabs" folder into a map keyed by asset name.
 */
using UnityEngine;
using System.Collections.Generic;

public class AutoLoadPrefab : MonoBehaviour {
    public Dictionary<string, GameObject> PrefabMap = new Dictionary<string, GameObject>();

    void Awake()
    {
        LoadPrefabs();
    }

    void LoadPrefabs()
    {
        Object[] objects = Resources.LoadAll("Prefabs");
        foreach (Object item in objects)
        {
            GameObject gameobj = (GameObject)item;
            // Dictionary.Add throws if two prefabs share a name, which stops the loading loop at
            // that point.
            PrefabMap.Add(gameobj.name, gameobj);
        }
    }


}
