using UnityEngine.UI;

namespace Brinonor.OilHunt2
{
	/// <summary>
	/// A vertical layout that stacks its children from the bottom up.
	/// </summary>
	public class VerticalLayoutUpwards : HorizontalOrVerticalLayoutGroup
	{
	}
}
