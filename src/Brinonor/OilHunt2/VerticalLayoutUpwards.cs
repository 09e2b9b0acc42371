using UnityEngine;
using UnityEngine.UI;

namespace Brinonor.OilHunt2
{
	/// <summary>
	/// A vertical layout that stacks its children from the bottom up, so it grows upward.
	/// </summary>
	public class VerticalLayoutUpwards : HorizontalOrVerticalLayoutGroup
	{
		public override void SetLayoutVertical()
		{
			float y = 0f;
			for (int i = 0; i < transform.childCount; i++)
			{
				RectTransform rect = transform.GetChild(i) as RectTransform;
				if (rect == null || !rect.gameObject.activeSelf)
					continue;
				rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, y);
				y += rect.sizeDelta.y + spacing;
			}
		}
	}
}
