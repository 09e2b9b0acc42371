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

        public string AdinCubeKey { get
            {
                string result = idsAndroid.adinCubeKey;
                return result;
            } }
        public string AdMobKey
        {
            get
            {
                string result = idsAndroid.adMobKey;
                return result;
            }
        }
        public string BootAd
        {
            get
            {
                string result = idsAndroid.bootAd;
                return result;
            }
        }

    }
}
