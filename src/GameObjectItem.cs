/*
 * Fills one pool. LoadGo creates count inactive copies of go as children, each named after this
 * object, so GameObjectManager can match copies to this pool by name.
 */
using UnityEngine;

public class GameObjectItem : MonoBehaviour {
    public int count;
    public GameObject go;
	
    public void LoadGo() {
        for (int i = 0; i < count; i++) {
            GameObject childGo = Instantiate(go) as GameObject;
            childGo.name = gameObject.name;
            childGo.transform.parent = transform;
            childGo.transform.eulerAngles = Vector3.zero;
            // Same parking position and inactive state that GameObjectManager.Release gives
            // returned copies.
            childGo.transform.position = new Vector3(-10000, -10000, -10000);
            childGo.SetActiveRecursively(false);
        }
    }
}
