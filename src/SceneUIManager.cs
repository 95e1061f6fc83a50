/*
 * Lazily creates one UIPanel root that survives scene loads; later Init calls reuse it.
 */
using UnityEngine;

public class SceneUIManager : Singleton<SceneUIManager>  {
    
    public GameObject UIRoot;

    public void Init() {
        if (UIRoot == null) {
            UIRoot = new GameObject("SceneUIRoot");
            UIRoot.AddComponent<UIPanel>();
            Object.DontDestroyOnLoad(UIRoot);
        }
    }
}
