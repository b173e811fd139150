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
            Application.OpenURL("market://details?id=" + androidAppId);
        }
    }
}
