using System.Collections.Generic;
using UnityEngine;

namespace Brinonor.OilHunt2
{
	/// <summary>
	/// One scrolling row of level blocks. Every enabled panner is kept in a static list so the
	/// whole level can be panned at once.
	/// </summary>
	public class LevelPanner : MonoBehaviour
	{
		static readonly List<LevelPanner> panners = new List<LevelPanner>();

		[SerializeField]
		protected bool isMain;

		[SerializeField]
		protected List<LevelBlock> blockQueue = new List<LevelBlock>();

		public bool IsMain { get { return isMain; } }

		public IEnumerable<LevelBlock> BlockQueue { get { return blockQueue; } }

		void OnEnable()
		{
			panners.Add(this);
		}

		void OnDisable()
		{
			panners.Remove(this);
		}

		/// <summary>
		/// Moves the level instead of the camera.
		/// </summary>
		public static void PanAll(float deltaX, Camera cam)
		{
			foreach (LevelPanner p in panners)
			{
				p.transform.position += new Vector3(deltaX, 0, 0);
			}
		}
	}
}
