/*
 * Gives this object's renderer, or its particle system's renderer, its own copy of the material
 * drawn at renderQueue, and destroys that copy along with the object.
 */
using UnityEngine;

public class SetRenderQueue : MonoBehaviour {

	public int renderQueue = 3000;
	Material mMat;
	void Start () {
		Renderer ren = renderer;
		if(ren == null){
			ParticleSystem ps = GetComponent<ParticleSystem>();	
			if(ps!=null) ren = ps.renderer;
		}

		if(ren!=null){
			mMat = new Material(ren.sharedMaterial);
			mMat.renderQueue = renderQueue;
			ren.material = mMat;
		}
	}
	void OnDestroy(){
		if(mMat != null)
			Destroy(mMat);
	}
}
