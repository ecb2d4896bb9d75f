// Stand-in for Unity Analytics' DataPrivacyButton: there is no analytics service, so opening the page is only printed.
namespace UnityEngine.Analytics
{
    public class DataPrivacyButton : MonoBehaviour
    {
        public void OpenDataPrivacyUrl()
        {
            Debug.Log("Analytics: data privacy page requested");
        }
    }
}
