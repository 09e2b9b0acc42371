/*
 * Phases that GameManagerBase.SetPhase moves through; a won catch sets None.
 */
namespace Brinonor.OilHunt2
{
	public enum GamePhase
	{
		None,
		OilDig,
		OilCatch,
		OilRun,
		GameOver
	}
}
