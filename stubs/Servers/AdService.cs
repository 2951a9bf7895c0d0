// Stand-in for the ad network shown by MenuHandler.ShowAdPrompt (outside service, not rebuilt): every ad counts as watched.
namespace Ads
{
	public static class AdService
	{
		public static void Show(System.Action<bool> onFinished)
		{
			onFinished(true);
		}
	}
}
