/*
 * Shows a panel in place of an ad: ShowAd opens it, the coroutine checks each frame until one of
 * two buttons records a result, then emits that result, completes and hides the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace Brinonor.OilHunt2.Ads
{
    public class UIDummyAd : UIPanel
    {
        public static UIDummyAd Instance { get; protected set; }

        bool adClosed;
        AdResult result;

        protected override void Setup()
        {
            ShowPanel(showState);
        }

        public IObservable<AdResult> ShowAd()
        {
            return Observable.FromCoroutine<AdResult>(AdResponse);
        }
        private IEnumerator AdResponse(IObserver<AdResult> observer)
        {
            // Reset on each call, so a button press from an earlier ad does not end this one at
            // once.
            adClosed = false;
            ShowPanel(true);
            while(!adClosed)
            {
                yield return null;
            }
            observer.OnNext(result);
            observer.OnCompleted();
            ShowPanel(false);            
        }

        public void ButtonClose()
        {
            result = AdResult.Closed;
            adClosed = true;
        }

        public void ButtonReward()
        {
            result = AdResult.Rewarded;
            adClosed = true;
        }
}
}
