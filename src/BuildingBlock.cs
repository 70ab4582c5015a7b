/*
 * Turns clicks into block placement: Awake injects the manager and hooks the click event, and each
 * click, while building is enabled, hands the manager the voxel position, any building found there
 * and the click's integer.
 */
using Libs.Unity.Attributes;
using UnityEngine;
using Voxel.Math;
using Voxel.World;

[RequireComponent(typeof (InteractAble))]
public class BuildingBlock : MonoBehaviour {
  public static bool EnableBuild = true;

  [MonoBean]
  private BuildingManager _manager;

  private bool _selected;

  public bool Selected {
    get { return _selected; }
    set {
      _selected = value;
      // Mesh visibility follows selection, so an unselected block is not drawn.
      GetComponent<MeshRenderer>().enabled = value;
    }
  }

  public void Awake() {
    UnityUtils.InjectFields(this);
    InteractAble ab = GetComponent<InteractAble>();
    ab.ClickAction += OnClickAction;
  }

  private bool OnClickAction(GameObject o, int i) {
    if (!EnableBuild) {
      return false;
    }
    Vector3i position = GameUtils.ToWorldPosition(transform.position);
    BuildingInstance building = _manager.Find(position);
    _manager.PlaceBuildingBlock(position, building, i);
    return false;
  }
}
