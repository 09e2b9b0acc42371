/*
 * Base class for panels that show and hide by an Animator trigger, a CanvasGroup fade, or plain
 * activation, all sharing one static stack of shown panels. ShowPanel pushes the panel and focuses
 * it; OnDisable takes it out of the stack and focuses whichever panel is then on top.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityToolbag.TextSource;

namespace Brinonor.OilHunt2
{
    public class UIPanel : MonoBehaviour
    {
        [SerializeField] protected bool showState = false;
        [SerializeField] protected AnimSettings animationSettings;

        /// <summary>
        /// Static, so entries stay across scene loads until ClearStack is called.
        /// </summary>
        static readonly Stack<UIPanel> stack = new Stack<UIPanel>();

        public static void ClearStack()
        {
            stack.Clear();
        }

        public bool IsShowing { get { return showState; } }

        protected virtual void OnEnable()
        {
            Setup();
        }

        void Awake()
        {
            // Setup runs here and again in OnEnable, so for an active object it runs twice on
            // first load and overrides should allow repeated calls.
            Setup();

            // Some assets need to execute logic on awake in order to setup.
            // Hide the panel after the awake method has run.
            if( !AnimatePanel(showState) )
            {
                gameObject.SetActive(showState);
            }
        }

        public virtual void ShowPanel(bool show)
        {
            if (showState != show)
            {
                showState = show;
                if( !AnimatePanel(show) )
                {
                    gameObject.SetActive(show);
                }
                if (!show)
                    return;

                // Prevents pushing the same panel twice in a row; a panel lower in the stack can
                // still be pushed again.
                if (stack.Count == 0 || stack.Peek() != this)
                    stack.Push(this);

                Focus(true);
            }
        }
        public virtual void Focus(bool isFocused)
        { }

        protected virtual void OnDisable()
        {
            Focus(false);

            // Removes this panel wherever it stands; a panel that was never shown has no entry.
            UIPanel[] panels = stack.ToArray();
            stack.Clear();
            // ToArray lists the top first, so pushing from the end rebuilds the order; e.g. C,B,A
            // with B removed becomes C,A with C on top.
            for (int i = panels.Length - 1; i >= 0; i--)
                if (panels[i] != this)
                    stack.Push(panels[i]);

            if (stack.Count > 0)
                stack.Peek().Focus(true);
        }

        Tweener animTween;
        protected virtual bool AnimatePanel(bool show)
        {
            if (!animationSettings.Animate)
                return false;

            if( animationSettings.Animator != null )
            {
                string trigger = show ? animationSettings.TriggerOpen : animationSettings.TriggerClose;
                if (string.IsNullOrEmpty(trigger))
                    return false;

                Debug.Log("UIPanel Trigger: " + trigger);
                animationSettings.Animator.SetTrigger(trigger);
                return true;
            }
            else if( animationSettings.Group != null )
            {
                // Kills a running fade without completing it, so its OnComplete cannot deactivate
                // a panel that is now opening.
                if (animTween != null)
                    animTween.Kill(false);

                // The fade starts from the opposite alpha, e.g. opening jumps to 0 and fades to 1
                // over TransitionTime, ignoring time scale; input stays blocked until it ends.
                float closedState = show ? 0 : 1;
                float openState = show ? 1 : 0;
                gameObject.SetActive(true);
                animationSettings.Group.interactable = false;
                animationSettings.Group.alpha = closedState;
                animTween = animationSettings.Group.DOFade(openState, animationSettings.TransitionTime)
                    .SetUpdate(true)
                    .OnComplete(() =>
                    {
                        animationSettings.Group.interactable = show;
                        if (!show)
                            gameObject.SetActive(false);
                        animTween = null;
                        return;
                    });
                return true;
            }
            return false;
        }

        protected virtual void Setup()
        { }

        [System.Serializable]
        protected struct AnimSettings
        {
            public bool Animate;

            [Space]
            public CanvasGroup Group;
            public float TransitionTime;

            [Space]
            public Animator Animator;
            public string TriggerOpen;
            public string TriggerClose;
        }
    }
}
