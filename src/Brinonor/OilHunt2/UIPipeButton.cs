/*
 * Animated Spine button for the pipe controls. Pointer down and up switch the looping animation
 * between pressed and either idle or attention. Show plays a show or hide animation and activates
 * or deactivates the object. After hiding, deactivation waits hideTime seconds on a UniRx timer,
 * which is cancelled if the button is shown again first. Presses change the animation only when no
 * UICaveRun is set or when it reports its buttons as showing.
 */
using Spine.Unity;
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Brinonor.OilHunt2
{
  public class UIPipeButton : MonoBehaviour
  {
    [SerializeField]
    protected Button button;
    [SerializeField]
    protected SkeletonGraphic graphic;
    [SerializeField]
    [SpineAnimation("", "graphic", true)]
    protected string animShow;
    [SerializeField]
    [SpineAnimation("", "graphic", true)]
    protected string animHide;
    [SerializeField]
    [SpineAnimation("", "graphic", true)]
    protected string animHidden;
    [SpineAnimation("", "graphic", true)]
    [SerializeField]
    protected string animIdle;
    [SerializeField]
    [SpineAnimation("", "graphic", true)]
    protected string animPressed;
    [SpineAnimation("", "graphic", true)]
    [SerializeField]
    protected string animAttention;
    [SerializeField]
    protected float hideTime = 0.167f;
    /// <summary>
    /// Serialized start state: Start plays idle or hidden to match it and sets the object active or
    /// inactive accordingly.
    /// </summary>
    public bool isShowing;
    private IDisposable hideTimer;
    private bool isAttention;

    public Button Button
    {
      get
      {
        return this.button;
      }
    }

    public UICaveRun CaveRunUI { get; set; }

    public bool Attention
    {
      get
      {
        return this.isAttention;
      }
      set
      {
        this.isAttention = value;
        string animationName = this.animIdle;
        if (this.isAttention)
          animationName = this.animAttention;
        // Replaces whatever is playing on track 0 at once, with a looping animation.
        this.graphic.AnimationState.SetAnimation(0, animationName, true);
      }
    }

    private void Start()
    {
      // Both pointer streams end when this object is destroyed. Pointer down passes false to
      // HandleButtonUp and pointer up passes true.
      this.button.OnPointerDownAsObservable().TakeUntilDestroy(this).Subscribe(data => this.HandleButtonUp(false));
      this.button.OnPointerUpAsObservable().TakeUntilDestroy(this).Subscribe(data => this.HandleButtonUp(true));
      this.graphic.AnimationState.SetAnimation(0, this.isShowing ? this.animIdle : this.animHidden, true);
      this.gameObject.SetActive(this.isShowing);
      Debug.LogFormat("Button Start: {0}", this.transform.parent.name);
    }

    private void HandleButtonUp(bool isUp)
    {
      if (this.CaveRunUI == null || this.CaveRunUI.ButtonsShowing)
      {
        if (!isUp)
        {
          this.graphic.AnimationState.SetAnimation(0, this.animPressed, true);
        }
        else
        {
          string animationName = !this.isAttention ? this.animIdle : this.animAttention;
          this.graphic.AnimationState.SetAnimation(0, animationName, true);
        }
      }
    }

    public void Show(bool show)
    {
      // Calls that repeat the current state are ignored. Otherwise the object is activated first,
      // so the show or hide animation can play.
      if (show == this.isShowing)
        return;
      this.gameObject.SetActive(true);
      this.isShowing = show;
      if (show)
      {
        // Disposing a pending hide timer stops it from deactivating the button after the button
        // has been shown again.
        if (this.hideTimer != null)
          this.hideTimer.Dispose();
        this.graphic.AnimationState.SetAnimation(0, this.animShow, false);
        // The looping idle or attention animation is queued to follow the one-shot show animation.
        this.graphic.AnimationState.AddAnimation(0, this.isAttention ? this.animAttention : this.animIdle, true, 0.0f);
      }
      else
      {
        this.graphic.AnimationState.SetAnimation(0, this.animHide, false);
        this.graphic.AnimationState.AddAnimation(0, this.animHidden, true, 0.0f);
        // The field is cleared when the timer completes, and TakeUntilDestroy ends the timer if
        // the object is destroyed first.
        this.hideTimer = Observable.Timer(TimeSpan.FromSeconds(this.hideTime)).TakeUntilDestroy(this).DoOnCompleted(() => this.hideTimer = null).Subscribe(l => this.gameObject.SetActive(false));
      }
    }
  }
}
