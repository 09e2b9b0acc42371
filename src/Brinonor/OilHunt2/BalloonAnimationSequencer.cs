/*
 * Declares an empty MonoBehaviour that adds no behavior to the object it is attached to.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using DG.Tweening;
using UnityToolbag.TextSource;

namespace Brinonor.OilHunt2
{
    public class BalloonAnimationSequencer : MonoBehaviour
    {
    }
}
