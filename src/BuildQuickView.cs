/*
 * Shows the sprite named by BuildingName and keeps the view at unit scale.
 */
using Libs;
using UnityEngine;

public class BuildQuickView : YcBehaviour
{
    public string BuildingName;
    public UISprite Sprite;

    private void OnEnable()
    {
        Sprite.spriteName = BuildingName;
    }

	// Update is called once per frame
	void Update ()
	{
        // Rechecked each frame, so a BuildingName changed while enabled still reaches the sprite.
        if (Sprite.spriteName != BuildingName)
        {
            Sprite.spriteName = BuildingName;
        }

	    transform.localScale = Vector3.one;
	}

}
