// Stands in for PlayScene and the entity and hero prefabs that the editor assigned (blank placeholders).
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static List<EntityData> entityPrefabs()
    {
        return new List<EntityData>();
    }

    static GameObject heroModel(string name)
    {
        return Engine.NewPrefab(name);
    }

    public static void buildPlay()
    {
        fillScene();
    }
}
