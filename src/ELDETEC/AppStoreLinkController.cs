/*
 * Opens the app's store page from OnClick, with an App Store URL on iPhone players and a market
 * URL elsewhere.
 */
namespace ELDETEC
{
    using UnityEngine;

    public class AppStoreLinkController : MonoBehaviour
    {
        [SerializeField]
        protected string androidAppId;

        [SerializeField]
        protected string iOSAppId;

        public void OnClick()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Application.OpenURL("itms-apps://itunes.apple.com/app/id" + iOSAppId);
            }
            else
            {
                // Every non-iPhone platform, the editor included, takes this branch.
                Application.OpenURL("market://details?id=" + androidAppId);
            }
        }
    }
}
