/*
 * Game-over panel that can also present a purchase offer. Setup resolves the game manager and
 * deactivates the panel if there is none. ShowGameOver opens the panel with the offer hidden and
 * the listed objects deactivated. ShowOffer starts a looping underline animation once and fills
 * three label lines from one localized text. ShowOfferWaitResponse runs WaitOffer as an observable
 * that emits a single bool, true only if a purchase succeeded, and then completes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityToolbag;
using TMPro;
using DG.Tweening;
using UniRx;
using HedgehogTeam.EasyTouch;
using System;
namespace Brinonor.OilHunt2
{
    public class UIGameOver : UIPanel
    {
        [SerializeField]
        protected GameObject offerPanel;

        [SerializeField]
        protected GameObject buttonPanel;

        [SerializeField]
        protected TextMeshProUGUI labelLine1;

        [SerializeField]
        protected TextMeshProUGUI labelLine2;

        [SerializeField]
        protected TextMeshProUGUI labelLine3;

        [SerializeField]
        protected Image imgUnderline;

        [SerializeField]
        protected float underlineTime;

        [SerializeField]
        protected float underlineDelay;

        [SerializeField]
        [UnityToolbag.TextSource.TextSourceId]
        protected string offerTextId;

        [SerializeField]
        protected GameObject[] HideObjects;

        [SerializeField]
        protected CanvasGroup buttonGroup;
        public CanvasGroup ButtonGroup { get { return buttonGroup; } }

        GameManagerBase manager;
        DG.Tweening.Tweener animTween;

        protected override void Setup()
        {
            if (manager != null)
            {
                return;
            }
            manager = GameManagerBase.Instance;
            if (manager == null)
            {
                gameObject.SetActive(false);
                return;
            }
        }

        public void ShowGameOver()
        {
            ShowPanel(true);
            ShowOffer(false);
            ShowHideTargets(false);
        }

        /// <summary>
        /// Sets every listed object active or inactive. A null entry in the array would throw.
        /// </summary>
        private void ShowHideTargets(bool show)
        {
            foreach (var h in HideObjects)
            {
                h.SetActive(show);
            }
        }

        public void ShowOffer(bool show)
        {
            // The tween is created once and kept. It loops forever (-1 loops) and starts even when
            // the offer is being hidden.
            if (imgUnderline != null && animTween == null)
            {
                imgUnderline.fillAmount = 0;
                animTween = imgUnderline
                    .DOFillAmount(1, underlineTime)
                    .SetDelay(underlineDelay)
                    .SetLoops(-1);
            }
            if (labelLine1 != null &&
                labelLine2 != null &&
                labelLine3 != null)
            {
                // The text must contain exactly two newlines to yield three lines. Otherwise the
                // labels keep their previous text.
                var text = UnityToolbag.TextSource.TextSource.Instance.GetText(offerTextId, string.Empty);
                var split = text.Split('\n');
                if (split.Length == 3)
                {
                    labelLine1.text = split[0];
                    labelLine2.text = split[1];
                    labelLine3.text = split[2];
                }
            }
            offerPanel.SetActive(show);
        }

        public UniRx.IObservable<bool> ShowOfferWaitResponse()
        {
            return Observable.FromCoroutine<bool>(WaitOffer);
        }

        /// <summary>
        /// Waits one frame after showing the panel before switching to the offer view. Any touch-up
        /// counts as a decline and a purchase success counts as a buy; the last one received before
        /// the loop checks decides the result.
        /// </summary>
        private IEnumerator WaitOffer(UniRx.IObserver<bool> observer)
        {
            var appManager = AppManager.Instance;
            ShowPanel(true);
            yield return null;
            Debug.Log("Showing offer panel");
            offerPanel.SetActive(true);
            buttonPanel.SetActive(false);
            ShowHideTargets(false);
            bool hasResponse = false;
            bool didBuy = false;

            var tapHandler = Observable.FromEvent<EasyTouch.TouchUpHandler, Gesture>(
                handler => (Gesture gesture) => handler(gesture),
                handler => EasyTouch.On_TouchUp += handler,
                handler => EasyTouch.On_TouchUp -= handler)
                .Subscribe(gesture =>
                    {
                        Debug.Log("Tap recieved");
                        hasResponse = true;
                        didBuy = false;
                    });

            var buyHandler = Observable.FromEvent<Action<string>, string>(
                handler => handler,
                handler => appManager.Store.OnPurchaseSuccess += handler,
                handler => appManager.Store.OnPurchaseSuccess -= handler)
                .Subscribe(purchaseId =>
                {
                    hasResponse = true;
                    didBuy = true;
                });

            // Closing the offer panel elsewhere also ends the wait. The result then stays false
            // unless a purchase had already arrived.
            while (!hasResponse &&
                    offerPanel.activeSelf) //panel can be closed from other sources
            {
                yield return null;
            }
            ShowPanel(false);
            buttonPanel.SetActive(true);
            // Both event subscriptions are disposed before the result is emitted.
            tapHandler.Dispose();
            buyHandler.Dispose();
            observer.OnNext(didBuy);
            observer.OnCompleted();
        }
    }
}
