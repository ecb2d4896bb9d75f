/*
 * Turns on culture-info switching in LocalizationManager when the component starts.
 */
namespace I2.Loc
{
	public class AutoChangeCultureInfo : UnityEngine.MonoBehaviour
	{
		public void Start()
		{
			LocalizationManager.EnableChangingCultureInfo(true);
		}
	}
}
