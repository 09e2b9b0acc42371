namespace Brinonor.OilHunt2
{
	/// <summary>
	/// In-run screen holding the pipe buttons.
	/// </summary>
	public class UICaveRun : UIPanel
	{
		public bool ButtonsShowing { get; protected set; }
	}
}
