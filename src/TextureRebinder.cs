/*
 * Re-links shaders and textures for the materials and UITextures recorded under this object.
 * loadMaterials collects them, and Awake calls rebind. rebind swaps each shader for the one
 * Shader.Find returns for the same name and loads missing textures with
 * ResourceManager.loadTexture, using the material or widget name. OnDestroy calls dibind to drop
 * those references. Found shaders are cached in a static dictionary shared by every instance until
 * clear().
 */
using System.Collections.Generic;

using UnityEngine;

public class TextureRebinder : MonoBehaviour {

	#region Member variables
	public List<Material>	mats_ = null;
	public List<UITexture>	texs_ = null;
	#endregion

	#region Static variables
	private static Dictionary<string, Shader> static_shaders_ = null;
	#endregion

	public static void clear() {
		if(static_shaders_ != null) {
			List<string> keys = new List<string>();

			foreach (string key in static_shaders_.Keys) {
				keys.Add(key);
			}

			foreach (string key in keys) {
				// UnityEngine.Object継承クラスはnullに設定するようにしよう。
				static_shaders_[key] = null;
			}

			static_shaders_.Clear();
			static_shaders_ = null;
		}
	}

	void OnDestroy () {
		dibind();
	}

	public void loadMaterials(){
		mats_ = new List<Material>();
		texs_ = new List<UITexture>();

		// Includes inactive children; renderers without a shared material are skipped.
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(true);
		if (renderers != null) {
			foreach (Renderer r in renderers) {
				if (r.sharedMaterial != null) {
					mats_.Add(r.sharedMaterial);
				}
			}
		}

		UITexture[] texs = gameObject.GetComponentsInChildren<UITexture>(true);
		if (texs != null) {
			foreach (UITexture t in texs) {
				texs_.Add(t);
			}
		}

		// 再構築のため編集不可にする
		this.hideFlags = HideFlags.NotEditable;

	}

	void Awake()
	{
		rebind();
	}


	public void rebind() {
		if (mats_ != null) {
			foreach (Material m in mats_) {
				// The shader is replaced by name, and a material with no texture gets one loaded
				// under the material's own name.
				m.shader = getShader(m.shader.name);
				if (m.mainTexture == null) {
					m.mainTexture = ResourceManager.loadTexture(m.name);
				}
			}
		}
		if (texs_ != null) {
			foreach (UITexture tex in texs_) {
				if (tex == null) {
					continue;
				}
				Texture new_tex = null;
				Material dynamicMaterial = tex.material;

				bool tex_is_null = (tex.mainTexture == null);

				Texture old_tex = tex.mainTexture;
				// The widget's texture is cleared first and is set again below only when a texture
				// is found.
				tex.mainTexture = null;

				// Without a dynamic material, the widget's material is rebound and gets a texture
				// loaded under the material's name. With one, the existing texture is kept, and
				// only a widget without a texture gets one loaded under its own name.
				bool use_material = (tex.hasDynamicMaterial == false);

				if (use_material || tex_is_null) {
					
					if (use_material) {

						tex.shader = getShader(dynamicMaterial.shader.name);

						new_tex = ResourceManager.loadTexture(dynamicMaterial.name);

					}
					else {

						tex.shader = getShader(tex.shader.name);

						new_tex = ResourceManager.loadTexture(tex.name);

					}
				}

				if (new_tex == null && !use_material) {
					new_tex = old_tex;
				}
				if (new_tex != null) {
					if (use_material) {
						dynamicMaterial.mainTexture = new_tex;
					}
					else {
						tex.mainTexture = new_tex;
					}
				}

			}
		}
	}

	// いままでリストで確保していたものを明示的にnullにして参照を切ろう
	public void dibind() {
		// Clears the textures on the recorded materials and widgets and drops both lists, so
		// rebind does nothing afterwards until loadMaterials runs again.
		if (mats_ != null) {

			for (int i = 0; i < mats_.Count; i++) {
				if (mats_[i] != null) {
					mats_[i].mainTexture = null;
					mats_[i] = null;
				}
			}

			mats_.Clear ();
			mats_ = null;
		}
		if (texs_ != null) {

			for (int i = 0; i < texs_.Count; i++) {
				if (texs_[i] == null) {
					continue;
				}
				texs_[i].mainTexture  = null;
				texs_[i] = null;
			}

			texs_.Clear ();
			texs_ = null;
		}
	}

	private Shader getShader(string shader_name) {
		if (static_shaders_ == null) {
			static_shaders_ = new Dictionary<string, Shader>();
		}

		Shader new_shader = null;

		// Misses are cached too, so a name that Shader.Find cannot resolve is stored as null and
		// is not searched again until clear().
		if (!static_shaders_.TryGetValue(shader_name, out new_shader)) {
			new_shader = Shader.Find(shader_name);
			static_shaders_.Add(shader_name, new_shader);
		}

		return new_shader;
	}
}
