using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion {

/// <summary>
/// Custom bundle should be a version of original bundle with replaced texture (image) components
/// 
/// PROBLEM 1:  images don't render at all
/// SOLUTION 1: the bundle build includes the required shaders
/// 
/// PROBLEM 2:  Shader is set false and has name "Hidden/InternalErrorShader"
/// SOLUTION 2: apply "ReApplyShadersBehaviour" to each prefab
/// </summary>
public class ReApplyShadersBehaviour : MonoBehaviour {

	#region mono behaviour
	private void Start() {
		Apply();
	}

	void Apply() {
		Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
		foreach (Renderer r in renderers) {
			// Shader names are read first and reassigned in a second pass; Shader.Find looks each
			// name up in the loaded shaders and returns null when it is not found.
			Material[] sharedMaterials = r.sharedMaterials;
			string[] shaderNames = new string[sharedMaterials.Length];
			for (var i = 0; i < sharedMaterials.Length; i++) {
				if (sharedMaterials[i] != null) {
					shaderNames[i] = sharedMaterials[i].shader.name;
				}
			}

			for (var i = 0; i < sharedMaterials.Length; i++) {
				if (sharedMaterials[i] != null) {
					sharedMaterials[i].shader = Shader.Find(shaderNames[i]);
				}
			}
		}
		// Removing the component after one pass makes the fix run once per instance.
		Destroy(this); // we don't need it later at all
	}
	#endregion

}

}
