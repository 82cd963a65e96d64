/*
 * Small helpers for the scripts: they copy a prefab under a parent with a given scale and local
 * position, draw an inclusive random integer from one shared generator, and destroy every child of
 * an object.
 */
using UnityEngine;

public static class Utils
{
    public enum Dir
    {
        ASCENDING,
        DESCENDING
    }

    static readonly System.Random random = new System.Random();

    public static GameObject createGO(GameObject prefab, GameObject parent)
    {
        return createGO(prefab, parent, new Vector3(1f, 1f, 1f), Vector3.zero);
    }

    public static GameObject createGO(GameObject prefab, GameObject parent, Vector3 scale, Vector3 localPosition)
    {
        GameObject go = Object.Instantiate(prefab, parent.transform);
        go.transform.localScale = scale;
        go.transform.localPosition = localPosition;
        return go;
    }

    /// <summary>A whole number from min to max, both included.</summary>
    public static int getRandom(int min, int max)
    {
        return random.Next(min, max + 1);
    }

    public static void cleanAllChilds(GameObject go)
    {
        // Goes from the last child down, so the indices still to visit stay valid if a destroy
        // takes the child out of the list at once.
        for (int i = go.transform.childCount - 1; i >= 0; i--)
            Object.Destroy(go.transform.GetChild(i).gameObject);
    }
}
