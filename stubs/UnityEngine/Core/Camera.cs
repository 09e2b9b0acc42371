// Stand-in for UnityEngine (Camera, Screen, Canvas, CanvasGroup), not the real engine: an orthographic
// 1080 x 1920 view looking along +z, nothing drawn.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public RenderTexture targetTexture { get; set; }
		public int cullingMask { get; set; } = -1;

		public int pixelWidth
		{
			get { return 1080; }
		}

		public int pixelHeight
		{
			get { return 1920; }
		}

		public static Camera main
		{
			get
			{
				foreach (Component c in EngineLoop.components)
					if (c is Camera cam && !cam.destroyed && cam.isEnabled && !cam.go.isAsset && cam.go.activeInHierarchy)
						return cam;
				return null;
			}
		}

		float PixelsPerUnit
		{
			get { return pixelHeight / (2f * orthographicSize); }
		}

		// z of the result is the distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float k = PixelsPerUnit;
			return new Vector3((position.x - c.x) * k + pixelWidth / 2f, (position.y - c.y) * k + pixelHeight / 2f, position.z - c.z);
		}

		// z of the input is the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float k = PixelsPerUnit;
			return new Vector3(c.x + (position.x - pixelWidth / 2f) / k, c.y + (position.y - pixelHeight / 2f) / k, c.z + position.z);
		}

		public void CopyFrom(Camera other)
		{
			orthographic = other.orthographic;
			orthographicSize = other.orthographicSize;
			cullingMask = other.cullingMask;
			targetTexture = other.targetTexture;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}

		public void Render()
		{
		}
	}

	public static class Screen
	{
		public static int width
		{
			get { return 1080; }
		}

		public static int height
		{
			get { return 1920; }
		}
	}

	public class Canvas : Behaviour
	{
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
	}
}
