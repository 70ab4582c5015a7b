/*
 * Gives this renderer, or else the particle system's renderer, its own copy of the shared material
 * with the chosen render queue, and destroys that copy on destroy.
 */
using UnityEngine;

public class SetRenderQueue : MonoBehaviour 
{
	public int renderQueue = 3000;
	
	private Material mMat;
	
	void Start () 
	{
		Renderer ren = renderer;
		
		if (ren == null)
		{
			ParticleSystem ps = GetComponent<ParticleSystem>();
			if (ps != null) ren = ps.renderer;
		}
		
		if (ren != null)
		{
			mMat = new Material(ren.sharedMaterial);
			mMat.renderQueue = renderQueue;
			ren.material = mMat;
		}
	}
	
	void OnDestroy ()
	{
		if (mMat != null) Destroy(mMat);
	}
}
