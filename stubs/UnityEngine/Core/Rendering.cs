// Stand-in for UnityEngine (renderers, meshes, materials, textures, sprites, particles, 2D physics,
// animator), not the real engine: blank objects that keep what is set on them; released temporary
// render textures are handed out again.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public int sortingLayerID { get; set; }
		public Material material { get; set; }
		public Bounds bounds { get; set; }
		// Stand-in only: the block last set.
		public MaterialPropertyBlock propertyBlock { get; private set; }

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			propertyBlock = properties;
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
		public Vector3[] vertices { get; private set; }

		public void SetVertices(List<Vector3> inVertices)
		{
			vertices = inVertices.ToArray();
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
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public void SetColor(string name, Color value)
		{
			values[name] = value;
		}

		public void SetVector(string name, Vector4 value)
		{
			values[name] = value;
		}

		public Color GetColor(string name)
		{
			return values.TryGetValue(name, out object value) ? (Color)value : default(Color);
		}

		public Vector4 GetVector(string name)
		{
			return values.TryGetValue(name, out object value) ? (Vector4)value : default(Vector4);
		}
	}

	public class MaterialPropertyBlock
	{
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public void SetTexture(string name, Texture value)
		{
			textures[name] = value;
		}

		public Texture GetTexture(string name)
		{
			textures.TryGetValue(name, out Texture value);
			return value;
		}
	}

	public class Texture : Object
	{
	}

	public class RenderTexture : Texture
	{
		// Released temporary textures, handed out again to a request of the same size.
		static readonly List<RenderTexture> released = new List<RenderTexture>();
		readonly int width, height, depth;

		static RenderTexture()
		{
			EngineLoop.OnReset += released.Clear;
		}

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
		{
			RenderTexture texture = released.Find(t => t.width == width && t.height == height && t.depth == depthBuffer);
			released.Remove(texture);
			return texture ?? new RenderTexture(width, height, depthBuffer);
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			released.Add(temp);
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

	// No clips are played: a trigger enters the state it leads to, whose behaviours get OnStateEnter, then
	// OnStateUpdate once a frame whatever the speed, as in the engine.
	public class Animator : Behaviour
	{
		// Stand-in only: what the controller asset holds, its float parameters and, by the trigger that
		// leads to each state, that state's behaviours.
		public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
		public readonly Dictionary<string, StateMachineBehaviour[]> states = new Dictionary<string, StateMachineBehaviour[]>();
		StateMachineBehaviour[] current;
		string trigger;

		public float speed { get; set; } = 1f;
		public AnimatorUpdateMode updateMode { get; set; }

		public void SetTrigger(string name)
		{
			trigger = name;
		}

		public float GetFloat(string name)
		{
			parameters.TryGetValue(name, out float value);
			return value;
		}

		// Sent by the engine loop each frame, as to the game's behaviours.
		void Update()
		{
			if (trigger != null && states.TryGetValue(trigger, out StateMachineBehaviour[] next))
			{
				trigger = null;
				current = next;
				foreach (StateMachineBehaviour b in current)
					b.OnStateEnter(this, new AnimatorStateInfo(), 0);
			}
			else if (current != null)
			{
				foreach (StateMachineBehaviour b in current)
					b.OnStateUpdate(this, new AnimatorStateInfo(), 0);
			}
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
