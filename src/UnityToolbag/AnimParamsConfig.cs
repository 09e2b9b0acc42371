/*
 * Defines a property attribute that holds either an animator property name or, with isConfig set,
 * a config path, and a serializable config holding an instance id.
 */
using UnityEngine;

namespace UnityToolbag
{
	public class AnimParamsAttribute : PropertyAttribute
	{
		public string animPath;
		public bool isConfig;

		public AnimParamsAttribute(string animatorPropName)
		{
			animPath = animatorPropName;
			isConfig = false;
		}

		public AnimParamsAttribute(string configPath, bool isConfig)
		{
			animPath = configPath;
			this.isConfig = isConfig;
		}
	}

	[System.Serializable]
	public class AnimParamsConfig
	{
		[SerializeField]
		protected string instanceId;
	}
}
