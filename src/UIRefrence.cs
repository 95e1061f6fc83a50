using UnityEngine;

/// <summary>
/// Sits on a screen's root (or a row's root) and finds its objects by name for the node maps.
/// </summary>
public class UIRefrence : MonoBehaviour
{
    /// <summary>
    /// The first object of that name, depth-first over this object and all its children, inactive
    /// ones included: the GameObject itself for GameObject, its Transform for Transform, else its
    /// component T. Null when no object has the name or it has no T.
    /// </summary>
    public T GetRefrence<T>(string name) where T : Object
    {
        Transform found = this.Find(base.transform, name);
        if (found == null)
        {
            return null;
        }
        if (typeof(T) == typeof(GameObject))
        {
            return found.gameObject as T;
        }
        if (typeof(T) == typeof(Transform))
        {
            return found as T;
        }
        return found.GetComponent<T>();
    }
    private Transform Find(Transform node, string name)
    {
        if (node.name == name)
        {
            return node;
        }
        for (int i = 0; i < node.childCount; i++)
        {
            Transform found = this.Find(node.GetChild(i), name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
