namespace Brinonor.OilHunt2
{
	public class UIPause : UIPanel
	{
	}
}
