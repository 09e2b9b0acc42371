using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using Sickle;
using DG.Tweening;
using UnityToolbag.TextSource;
using AppsFlyerSDK;

namespace Brinonor.OilHunt2
{
    public class BalloonAnimationSequencer : MonoBehaviour
    {
    }
}
