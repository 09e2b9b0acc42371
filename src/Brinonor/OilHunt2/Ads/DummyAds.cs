/*
 * Stands in for a real ad provider: it reports itself Ready at once, reports every ad type as
 * loaded, and sends ShowAd either to AppManager's DummyAds object when one is set or to an
 * immediate Closed result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace Brinonor.OilHunt2.Ads
{
    public class DummyAds : IAdProvider
    {
        public DummyAds() { }

        public IObservable<Unit> Initialize()
        {
            // The coroutine ends on its first step, so the observable completes with no work done.
            return Observable.FromCoroutine(Init);
        }
        private IEnumerator Init(UniRx.CancellationToken cancel)
        {
            yield break;
        }

        public ProviderStatus Status { get { return ProviderStatus.Ready; } }

        public IObservable<AdStatus> LoadAd(AdType adType)
        {
            return Observable.FromMicroCoroutine<AdStatus>(FakeAdLoad);
        }
        private IEnumerator FakeAdLoad(IObserver<AdStatus> observer)
        {
            observer.OnNext(Brinonor.OilHunt2.Ads.AdStatus.Ready);
            observer.OnCompleted();
            yield break;
        }

        public AdStatus AdStatus(AdType adType)
        {
            return Brinonor.OilHunt2.Ads.AdStatus.Ready;
        }

        public IObservable<AdResult> ShowAd(AdType adType)
        {
            // Without that object, the fallback emits Closed, so callers get no Rewarded result on
            // this path.
            if (AppManager.Instance.DummyAds != null)
            {
                return AppManager.Instance.DummyAds.ShowAd();
            }
            else
            {
                return Observable.FromMicroCoroutine<AdResult>(ShowFallback);
            }

        }
        private IEnumerator ShowFallback(IObserver<AdResult> observer)
        {
            observer.OnNext(AdResult.Closed);
            observer.OnCompleted();
            yield break;
        }
    }
}
