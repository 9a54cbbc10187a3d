/*
 * Subclasses Picker without adding any members, giving it a distinct control type.
 */
namespace MarketingMobileApp.Controls
{
	using Xamarin.Forms;

	public class BorderlessPicker : Picker
	{
		public BorderlessPicker() { }
	}
}
