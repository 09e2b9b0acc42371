/*
 * Links each pipe button back to this panel during Setup, then shows or hides all of them together
 * and records the last request in ButtonsShowing.
 */
namespace Brinonor.OilHunt2
{
	/// <summary>
	/// In-run screen holding the pipe buttons.
	/// </summary>
	public class UICaveRun : UIPanel
	{
		[UnityEngine.SerializeField]
		protected UIPipeButton[] buttons;

		public bool ButtonsShowing { get; protected set; }

		protected override void Setup()
		{
			foreach (UIPipeButton b in buttons)
			{
				b.CaveRunUI = this;
			}
		}

		public void ShowButtons(bool show)
		{
			ButtonsShowing = show;
			foreach (UIPipeButton b in buttons)
			{
				b.Show(show);
			}
		}
	}
}
