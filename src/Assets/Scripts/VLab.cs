/*
 * Static helpers for transform trees: a depth-first search for the first descendant with a given
 * name (the starting transform itself is not checked), instantiating a prefab under a parent, and
 * destroying every child.
 */
using UnityEngine;

public static class VLab
{
    // Первый потомок с таким именем (в глубину) или null
    public static GameObject findChildObj(Transform trans, string name)
    {
        for (int i = 0; i < trans.childCount; i++)
        {
            var child = trans.GetChild(i);
            if (child.name == name) return child.gameObject;
            var obj = findChildObj(child, name);
            if (obj) return obj;
        }
        return null;
    }

    public static GameObject spawnObj(GameObject prefab, Transform parent)
    {
        return Object.Instantiate(prefab, parent);
    }

    public static void destroyAllChild(Transform trans)
    {
        for (int i = 0; i < trans.childCount; i++)
        {
            // Destroy only takes effect later, so childCount and the indices stay fixed while this
            // loop runs.
            Object.Destroy(trans.GetChild(i).gameObject);
        }
    }
}
