namespace Brinonor.OilHunt2
{
	/// <summary>
	/// Pause panel: resume, restart the level or leave it.
	/// </summary>
	public class UIPause : UIPanel
	{
		public void ButtonResume()
		{
			GameManagerBase.Instance.PauseGame(false);
		}

		public void ButtonRestart()
		{
			ButtonResume();
			GameManagerBase.Instance.GameReset();
		}

		public void ButtonLeave()
		{
			ButtonResume();
			GameManagerBase.Instance.MenuReturn();
		}
	}
}
