using UnityEngine;

namespace Brinonor.OilHunt2.Ads.Providers.AdinCubeProvider
{
    [CreateAssetMenu(fileName = "AdinCubeSettings", menuName = "Settings/AdinCube")]
    public class AdinCubeSettings : ScriptableObject
    {
        [System.Serializable]
        public struct KeyIds
        {
            [TextArea] public string adinCubeKey;
            [TextArea] public string adMobKey;
            [TextArea] public string bootAd;
        }
        public KeyIds idsAndroid;
        public KeyIds idsIOS;
        public float loadTimeout = 20f;
        public float showTimeout = 40f;

        private KeyIds Ids { get { return Application.platform == RuntimePlatform.IPhonePlayer ? idsIOS : idsAndroid; } }

        public string AdinCubeKey { get
            {
                string result = Ids.adinCubeKey;
                return result;
            } }
        public string AdMobKey
        {
            get
            {
                string result = Ids.adMobKey;
                return result;
            }
        }
        public string BootAd
        {
            get
            {
                string result = Ids.bootAd;
                return result;
            }
        }

    }
}
