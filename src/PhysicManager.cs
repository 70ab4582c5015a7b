/*
 * Exposes SPhysicManager, unchanged, as a component under the Single/Manager menu.
 */
using UnityEngine;
using Voxel.World.Manager;
using Voxel.Math;
	
[AddComponentMenu("Single/Manager/PhysicManager")]
public class PhysicManager : SPhysicManager
{	

}
