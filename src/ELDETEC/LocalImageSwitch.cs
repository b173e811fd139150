/*
 * Shows one of two images on Start: the Japanese one when Config.Language is Japanese, the global
 * one otherwise.
 */
namespace ELDETEC
{
    using UnityEngine;
    using UnityEngine.UI;

    public class LocalImageSwitch : MonoBehaviour
    {
        public GameObject imageJP;
        public GameObject imageGlb;

        private void Start()
        {
            // Hiding both first leaves exactly one active.
            imageJP.SetActive(false);
            imageGlb.SetActive(false);

            if (Config.Language == SystemLanguage.Japanese)
            {
                imageJP.SetActive(true);
            }
            else {
                imageGlb.SetActive(true);
            }
        }
    }
}
