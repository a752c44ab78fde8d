// Stand-in for Coffee.UIEffects, which CameraEffects.cs only names in a using.
namespace Coffee.UIEffects
{
	public class UIEffectsPlaceholder
	{
	}
}
