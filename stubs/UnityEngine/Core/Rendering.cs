// Stand-in for UnityEngine (renderers, meshes, materials, textures, sprites, particles, 2D physics,
// animator), not the real engine: blank objects that keep what is set on them.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public int sortingLayerID { get; set; }
		public Material material { get; set; }
		public Bounds bounds { get; set; }

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public enum MeshTopology
	{
		Quads = 2
	}

	public class Mesh : Object
	{
		public void SetVertices(List<Vector3> inVertices)
		{
		}

		public void SetUVs(int channel, List<Vector2> uvs)
		{
		}

		public void SetNormals(List<Vector3> inNormals)
		{
		}

		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
		}

		public void Clear()
		{
		}
	}

	public class Shader : Object
	{
		public bool isSupported
		{
			get { return true; }
		}
	}

	public class Material : Object
	{
		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Shader shader { get; set; }

		public void SetColor(string name, Color value)
		{
		}

		public void SetVector(string name, Vector4 value)
		{
		}
	}

	public class MaterialPropertyBlock
	{
		public void SetTexture(string name, Texture value)
		{
		}
	}

	public class Texture : Object
	{
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
		{
			return new RenderTexture(width, height, depthBuffer);
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
		}
	}

	public class Sprite : Object
	{
	}

	public class ParticleSystem : Component
	{
		public int particleCount { get; set; }
		public bool isEmitting { get; set; }
	}

	public class Collider2D : Behaviour
	{
	}

	public class CircleCollider2D : Collider2D
	{
		public Vector2 offset { get; set; }
		public float radius { get; set; } = 0.5f;
	}

	public class PointEffector2D : Behaviour
	{
	}

	public enum AnimatorUpdateMode
	{
		Normal = 0,
		UnscaledTime = 2
	}

	public struct AnimatorStateInfo
	{
	}

	// No states are played: triggers and parameters are not acted on.
	public class Animator : Behaviour
	{
		public float speed { get; set; } = 1f;
		public AnimatorUpdateMode updateMode { get; set; }

		public void SetTrigger(string name)
		{
		}

		public float GetFloat(string name)
		{
			return 0f;
		}
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}
}
