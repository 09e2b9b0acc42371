/*
 * Side of the screen the buttons sit on; NoSide is the default.
 */
namespace Brinonor.OilHunt2.Save
{
	public enum ButtonSide
	{
		NoSide,
		Left,
		Right
	}
}
