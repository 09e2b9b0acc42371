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
		protected float ratio = 1f;

		[SerializeField]
		protected List<LevelBlock> blockQueue = new List<LevelBlock>();

		public bool IsMain { get { return isMain; } }

		public IEnumerable<LevelBlock> BlockQueue { get { return blockQueue; } }

		/// <summary>
		/// World x of the row's left (x) and right (y) ends.
		/// </summary>
		public Vector2 Limits { get; protected set; }

		void OnEnable()
		{
			panners.Add(this);
		}

		void OnDisable()
		{
			panners.Remove(this);
		}

		/// <summary>
		/// Places copies of the blocks side by side, centred on the panner.
		/// </summary>
		public void Setup(List<LevelBlock> blocks, float ratio, bool isMain)
		{
			this.ratio = ratio;
			this.isMain = isMain;
			float width = 0;
			foreach (LevelBlock b in blocks)
			{
				width += b.Width;
			}
			float x = -width / 2;
			foreach (LevelBlock b in blocks)
			{
				LevelBlock block = Instantiate(b, transform);
				block.transform.localPosition = new Vector3(x + b.Width / 2, 0, 0);
				x += b.Width;
				blockQueue.Add(block);
			}
			float centre = transform.position.x;
			Limits = new Vector2(centre - width / 2, centre + width / 2);
		}

		/// <summary>
		/// Moves the camera by -deltaX. Each panner follows it by (1 - ratio) of that, so the main
		/// row (ratio 1) stays in place and far layers scroll slower.
		/// </summary>
		public static void PanAll(float deltaX, Camera cam)
		{
			cam.transform.position -= new Vector3(deltaX, 0, 0);
			foreach (LevelPanner p in panners)
			{
				p.transform.position -= new Vector3(deltaX * (1 - p.ratio), 0, 0);
			}
		}
	}
}
