/*
 * Abstract base behaviour that gives derived rules an injected UnityWorld reference.
 */
using UnityEngine;
using Libs.Unity.Attributes;

public abstract class Rule : Libs.YcBehaviour {
	[MonoBean]
	protected UnityWorld World;

	public void Broadcast() {
	}
}
