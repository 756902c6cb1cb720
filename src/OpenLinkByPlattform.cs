/*
 * Opens a URL chosen by the running platform; each LinkSetup pairs a platform with either a
 * literal link or a localization key that resolves to one.
 */
using UnityEngine;

public class OpenLinkByPlattform : MonoBehaviour
{
    [System.Serializable]
    public class LinkSetup
    {
        [SerializeField]
        private RuntimePlatform platform;
        public RuntimePlatform Platform { get { return platform; } private set { platform = value; } }

        [SerializeField]
        private string link = "info_rating_link";

        [SerializeField]
        private bool linkIsLanguageKey = true;

        /// <summary>
        /// Returns the first setup for the platform, otherwise the first array entry; an empty
        /// array throws.
        /// </summary>
        public static LinkSetup GetLinkForPlatfom(RuntimePlatform platform, LinkSetup[] linkList)
        {
            foreach (LinkSetup item in linkList)
            {
                if (item.Platform == platform)
                {
                    return item;
                }
            }
            return linkList[0];
        }

        public void OpenLink()
        {
            // With linkIsLanguageKey set, link is looked up through LS_LocalizationManager and the
            // resulting text is opened.
            Application.OpenURL(linkIsLanguageKey ? LS_LocalizationManager.instance.GetText(link) : link);
        }
    }

    [SerializeField]
    private LinkSetup[] linkSetups;
    public LinkSetup[] LinkSetups { get { return linkSetups; }  set {   linkSetups = value; } }

    public void OpenLink()
    {
     
        LinkSetup.GetLinkForPlatfom(Application.platform,LinkSetups).OpenLink();
    }
}
