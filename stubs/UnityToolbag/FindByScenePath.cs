// Stand-in for the UnityToolbag library's scene path lookup (namespace UnityToolbag), not the real library.
using UnityEngine;

namespace UnityToolbag
{
	public static class ScenePathExtensions
	{
		public static GameObject FindByScenePath(this string scenePath)
		{
			if (string.IsNullOrEmpty(scenePath))
			{
				return null;
			}
			var names = scenePath.Trim('/').Split('/');
			foreach (var root in EngineLoop.SceneRoots())
			{
				if (root.name != names[0])
				{
					continue;
				}
				var found = root.transform;
				for (int i = 1; i < names.Length && found != null; i++)
				{
					var parent = found;
					found = null;
					for (int c = 0; c < parent.childCount && found == null; c++)
					{
						if (parent.GetChild(c).name == names[i])
						{
							found = parent.GetChild(c);
						}
					}
				}
				if (found != null)
				{
					return found.gameObject;
				}
			}
			return null;
		}
	}
}
