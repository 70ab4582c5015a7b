/*
 * Object pool built from GameObjectItem children, each filled during this Awake. Obtain finds the
 * direct child with the requested name and hands out its first copy, activated. Release puts a
 * copy back under the child whose name equals the copy's name. This works because GameObjectItem
 * names every copy after its pool.
 */
using UnityEngine;

public class GameObjectManager : SingletonScript<GameObjectManager> {
    public override void Awake () {
        base.Awake();
        LoadGameObjects();
    }

    void LoadGameObjects() {
        GameObjectItem[] goItems = GetComponentsInChildren<GameObjectItem>();
        for (int i = 0; i < goItems.Length; i++) {
            goItems[i].LoadGo();
        }
    }
	
    public GameObject Obtain(string name) {
        for (int i = 0; i < transform.childCount; i++) {
            Transform child = transform.GetChild(i);
            // The returned object is not detached here, so while it stays a child of the pool,
            // GetChild(0) keeps returning that same object.
            if (child.gameObject.name.Equals(name) && child.childCount > 0) {
                child.GetChild(0).gameObject.SetActiveRecursively(true);
                return child.GetChild(0).gameObject;
            }
        }
		
        // Returns null when no pool has that name or the pool has no children left.
        return null;
    }
	
    public void Release(GameObject go) {
        if (go) {
            for (int i = 0; i < transform.childCount; i++) {
                Transform child = transform.GetChild(i);
                // Copies carry their pool's name, so this matches their home pool; an object whose
                // name matches no pool is left untouched.
                if (child.gameObject.name.Equals(go.name)) {
                    go.transform.parent = child;
                    go.transform.eulerAngles = Vector3.zero;
                    go.transform.position = new Vector3(-10000, -10000, -10000);
                    go.SetActiveRecursively(false);
                }
            }
        }
    }
}
