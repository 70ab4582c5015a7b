/*
 * Generic base that gives each subclass one shared Instance. The getter returns the cached
 * instance, or finds a GameObject named "_" plus the type name and adds the component if it is
 * missing. Only EffectManager gets such an object created; any other type with no such object gets
 * null. Awake claims the slot for the first instance. A later duplicate destroys either its whole
 * GameObject or just the component, depending on IsDestroyGameObject.
 */
using UnityEngine;
using System;
 
public class SingletonScript<TInstance> : MonoBehaviour where TInstance : SingletonScript<TInstance> {
	private static TInstance sInstance;

	public static TInstance Instance {
		get {
			if (SingletonScript<TInstance>.sInstance == null) {
				GameObject go = GameObject.Find ("_" + typeof(TInstance).Name);
				if (go == null) {
					if (typeof(TInstance).Name.Equals("EffectManager")) {
						go = new GameObject ("_" + typeof(TInstance).Name);
					} else {
						// Returns without caching anything, so a later call searches again.
						return null;
					}
				}
                
				TInstance instance = go.GetComponent<TInstance> ();
				if (instance == null) {
					instance = go.AddComponent<TInstance> ();
				}
				SingletonScript<TInstance>.sInstance = instance;
				return instance;
			}
			return SingletonScript<TInstance>.sInstance;
		}
	}

	public bool IsDontDestroy;

	public bool IsDestroyGameObject;

	public virtual void Awake () {
		// When the Instance getter cached this component before its Awake ran, the comparison with
		// this keeps the component from destroying itself.
		if (SingletonScript<TInstance>.sInstance == null || SingletonScript<TInstance>.sInstance == this) {
			SingletonScript<TInstance>.sInstance = (this as TInstance);
		} else if (IsDestroyGameObject) {
			UnityEngine.Object.Destroy (base.gameObject);
		} else {
			UnityEngine.Object.Destroy (this);
		}

		// DontDestroyOnLoad acts on the whole GameObject, so every component on it survives scene
		// loads.
		if (IsDontDestroy) {
			UnityEngine.Object.DontDestroyOnLoad (base.gameObject);
		}
	}
}
