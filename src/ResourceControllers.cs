using UnityEngine;

/// <summary>The prefabs that the scripts instantiate, loaded with the scene.</summary>
public static class ResourceControllers
{
    public static GameObject prefabCardItem;
}
