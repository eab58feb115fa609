/*
 * Numeric event identifiers with explicit values, not in ascending order.
 */
namespace Spitfire
{
	public enum Event
	{
		AppStart = 4000,
		ABTestGroup = 4010,
		GuiShown = 4001,
		GuiInteraction = 4002,
		GuiLeft = 4003,
	}
}
