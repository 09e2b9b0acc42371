/*
 * Renders chosen layers of the attached camera into downsampled temporary textures and shows them
 * on camera-sized quads drawn with a material built from the configured shader, which receives the
 * cutoff, normal and lighting settings. OnEnable builds a hidden helper camera, one quad mesh
 * covering the view and one hidden renderer per layer. OnPreRender then renders each layer's
 * culling mask through the helper camera into that layer's texture. OnDisable tears these objects
 * down, and the cycle also runs in edit mode.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityToolbag;

namespace Brinonor.OilHunt2
{
	[ExecuteInEditMode]
	[RequireComponent(typeof(Camera))]
	public class MetaballEffect : MonoBehaviour
	{
		#region Attributes

		[SerializeField]
		protected Shader shader;
		/// <summary>
		/// Divides the camera's pixel size for the layer textures: with 2, a 1920x1080 camera
		/// renders each layer at 960x540.
		/// </summary>
		[SerializeField, Range(1, 4)]
		protected int downsample = 2;

		[SerializeField]
		[Reorderable]
		[Header("Layers")]
		protected MetaballLayer[] layers;

		[Header("Normals")]
		[SerializeField]
		protected float smoothing = 5f;
		[SerializeField]
		protected float depth = 3f;
		[SerializeField, Range(0.01f, 1)]
		protected float cutoff = 0.5f;

		[Header("Oil")]
		[SerializeField]
		protected Color color;
		[SerializeField]
		protected Color colorStart;

		[Header("Specular")]
		[SerializeField]
		protected Color specularColor;
		[SerializeField]
		protected float specularStrength = 0.5f;
		[SerializeField]
		protected Vector2 lightDir;

		Camera targetCam;
		protected Camera camEffect;
		private Vector2 camPixelOffset;
		private Mesh renderMesh;
		LayerRender[] layerRenders;
		int renderWidth;
		int renderHeight;

		Material m_Material;
		/// <summary>
		/// Built on first access from the shader and hidden from the scene and from saving; returns
		/// null while no shader is set. After OnDisable destroys it, the next access builds a fresh
		/// one.
		/// </summary>
		protected Material material
		{
			get
			{
				if (m_Material == null && shader != null)
				{
					m_Material = new Material(shader);
					m_Material.hideFlags = HideFlags.HideAndDontSave;
				}
				return m_Material;
			}
		}
		#endregion

		#region Lifecycle methods

		protected virtual void Start()
		{
			if (!SystemInfo.supportsImageEffects)
			{
				enabled = false;
				return;
			}
			if (!shader || !shader.isSupported)
				enabled = false;
			targetCam = GetComponent<Camera>();

			if (camEffect == null)
				OnEnable();
		}

		protected virtual void OnEnable()
		{
			targetCam = GetComponent<Camera>();
			renderWidth = targetCam.pixelWidth / downsample;
			renderHeight = targetCam.pixelHeight / downsample;

			if (camEffect == null)
			{
				GameObject effectObject = new GameObject("Metaball Effect Cam");
				effectObject.hideFlags = HideFlags.HideAndDontSave;
				camEffect = effectObject.AddComponent<Camera>();
				camEffect.enabled = false;
				camEffect.targetTexture = null;

				// Size of one layer-texture pixel in UV units, for example 1/960 by 1/540 at
				// 960x540. It is passed to the shader in _Lighting.
				camPixelOffset = new Vector2(1f / renderWidth, 1f / renderHeight);
			}

			Vector3 pos = targetCam.transform.position;
			// Using distance -pos.z puts both corners on the world plane z = 0 for a camera on the
			// negative z side; a camera at z = -10 looks 10 units ahead. min and max are the
			// bottom-left and top-right corners of the view on that plane.
			Vector3 min = targetCam.ScreenToWorldPoint(new Vector3(0f, 0f, -pos.z));
			Vector3 max = targetCam.ScreenToWorldPoint(new Vector3(targetCam.pixelWidth, targetCam.pixelHeight, -pos.z));
			Vector3 center = (min + max) / 2f;

			// The quad's corners are taken relative to the view centre, so each layer object
			// placed at that centre covers exactly what the camera sees. Destroyed meshes compare
			// equal to null, so re-enabling after OnDisable rebuilds it at the current view size.
			if (renderMesh == null)
			{
				renderMesh = new Mesh();
				renderMesh.hideFlags = HideFlags.HideAndDontSave;
				renderMesh.name = "Metaball Render Mesh";

				renderMesh.SetVertices(new List<Vector3>()
				{
					new Vector3(min.x, min.y, min.z) - center,
					new Vector3(max.x, min.y, min.z) - center,
					new Vector3(max.x, max.y, min.z) - center,
					new Vector3(min.x, max.y, min.z) - center
				});
				renderMesh.SetUVs(0, new List<Vector2>()
				{
					new Vector2(0, 0),
					new Vector2(1, 0),
					new Vector2(1, 1),
					new Vector2(0, 1),
				});
				renderMesh.SetNormals(new List<Vector3>()
				{
					Vector3.back,
					Vector3.back,
					Vector3.back,
					Vector3.back,
				});
				renderMesh.SetIndices(new int[] { 0, 1, 2, 3 }, MeshTopology.Quads, 0);
			}

			// layerRenders[c] pairs with layers[c], and OnPreRender relies on that index match, so
			// the layers array must not change length without a new OnEnable.
			layerRenders = new LayerRender[layers.Length];
			int c = -1;
			foreach (MetaballLayer layer in layers)
			{
				c += 1;
				LayerRender lr = new LayerRender();
				GameObject go = new GameObject("Metaball layer");
				go.hideFlags = HideFlags.HideAndDontSave;
				go.transform.position = center;

				MeshFilter mf = go.AddComponent<MeshFilter>();
				mf.sharedMesh = renderMesh;

				lr.renderer = go.AddComponent<MeshRenderer>();
				lr.renderer.sortingLayerID = layer.sortingLayer;
				lr.renderer.material = material;

				layerRenders[c] = lr;
			}
		}

		/// <summary>
		/// Releases what OnEnable and OnPreRender created. DestroyImmediate is used because Destroy
		/// is not allowed in edit mode.
		/// </summary>
		protected virtual void OnDisable()
		{
			if (m_Material)
			{
				DestroyImmediate(m_Material);
			}

			if (camEffect != null)
			{
				camEffect.targetTexture = null;
				DestroyImmediate(camEffect.gameObject);
			}

			if (layerRenders != null)
			{
				for (int c = 0; c < layerRenders.Length; c++)
				{
					LayerRender lr = layerRenders[c];
					if (lr.renderer != null)
					{
						DestroyImmediate(lr.renderer.gameObject);
					}
					if (lr.texture != null)
					{
						RenderTexture.ReleaseTemporary(lr.texture);
					}
				}

				layerRenders = null;
			}

			if (renderMesh != null)
			{
				DestroyImmediate(renderMesh);
			}
		}

		#endregion

		/// <summary>
		/// Unity calls this on the attached camera just before it renders, so the layer textures
		/// are filled in the same frame the quads are drawn.
		/// </summary>
		private void OnPreRender()
		{
			if (camEffect == null)
			{
				enabled = false;
				return;
			}

			Color specCol = specularColor;
			specCol.a = specularStrength;

			// The light direction gets a fixed z of -1 and is then normalized. For lightDir (1, 1)
			// this gives about (0.577, 0.577, -0.577); z goes into _Settings.w, and x and y go
			// into _Lighting.
			Vector3 lightMat = new Vector3(lightDir.x, lightDir.y, -1);
			lightMat.Normalize();

			material.SetColor("_Color", color);
			material.SetColor("_ColorStart", colorStart);
			material.SetColor("_SpecularColor", specCol);
			material.SetVector("_Settings", new Vector4(cutoff, smoothing, depth, lightMat.z));
			material.SetVector("_Lighting", new Vector4(lightMat.x, lightMat.y, camPixelOffset.x, camPixelOffset.y));

			
			Vector3 pos = targetCam.transform.position;
			Vector3 min = targetCam.ScreenToWorldPoint(new Vector3(0f, 0f, -pos.z));
			Vector3 max = targetCam.ScreenToWorldPoint(new Vector3(targetCam.pixelWidth, targetCam.pixelHeight, -pos.z));
			Vector3 center = (min + max) / 2f;

			// Copied each frame so the helper camera matches the main camera before its culling
			// mask and target are overridden below.
			camEffect.CopyFrom(targetCam);

			for (int c = 0; c < layerRenders.Length; c++)
			{
				LayerRender lr = layerRenders[c];
				MetaballLayer lay = layers[c];

				lr.renderer.transform.position = center;

				// Each layer keeps its texture until its next render, so the next layer's request
				// cannot be handed the same one.
				if (lr.texture != null)
					RenderTexture.ReleaseTemporary(lr.texture);
				RenderTexture target = lr.texture = RenderTexture.GetTemporary(renderWidth, renderHeight, 0);
				camEffect.targetTexture = target;
				camEffect.cullingMask = lay.cullingMask;
				camEffect.Render();

				// The property block gives each layer renderer its own _MainTex while all of them
				// share the one material and its settings.
				MaterialPropertyBlock mat = new MaterialPropertyBlock();
				mat.SetTexture("_MainTex", target);
				lr.renderer.SetPropertyBlock(mat);

				camEffect.targetTexture = null;
			}
		}

		protected class LayerRender
		{
			public MeshRenderer renderer;
			public RenderTexture texture;
		}

		[System.Serializable]
		protected class MetaballLayer
		{
			public LayerMask cullingMask;
			[SortingLayer]
			public int sortingLayer;
		}
	}
}
