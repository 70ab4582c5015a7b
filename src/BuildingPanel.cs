/*
 * Panel type that adds nothing of its own to YcPanel.
 */
using UnityEngine;


public class BuildingPanel : YcPanel
{

}
