/*
 * Holds per-platform ad keys and timeouts in an asset; the public key properties read the iOS set
 * on iPhone players and the Android set on all other platforms.
 */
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

        /// <summary>
        /// Any platform other than IPhonePlayer, the editor included, gets the Android ids.
        /// </summary>
        private KeyIds Ids { get { return Application.platform == RuntimePlatform.IPhonePlayer ? idsIOS : idsAndroid; } }

        public string AdinCubeKey { get { return Ids.adinCubeKey; } }
        public string AdMobKey { get { return Ids.adMobKey; } }
        public string BootAd { get { return Ids.bootAd; } }

    }
}
