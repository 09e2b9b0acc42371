/*
 * Tutorial status popup. ShowNotification opens the panel with an empty status icon and the given
 * text; MarkComplete later swaps in a done or incomplete icon, plays the matching sound and
 * schedules the panel to hide. The pending hide is held as a subscription, and each call disposes
 * it first so only the latest schedule can close the panel. WillHide tells callers whether a hide
 * has been scheduled.
 */
using DarkTonic.MasterAudio;
using System;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Brinonor.OilHunt2.Tutorial
{
  public class UITutorialNotification : UIPanel
  {
    [SerializeField]
    protected RectTransform layout;
    [SerializeField]
    protected Image imageStatus;
    [SerializeField]
    protected TextMeshProUGUI labelStatus;
    [SerializeField]
    protected Sprite notifEmpty;
    [SerializeField]
    protected Sprite notifDone;
    [SerializeField]
    protected Sprite notifIncomplete;
    [SerializeField]
    [SoundGroup]
    protected string completeSound;
    [SoundGroup]
    [SerializeField]
    protected string incompleteSound;
    private IDisposable hideNotfications;

    public bool WillHide { get; protected set; }

    public override void ShowPanel(bool show)
    {
      base.ShowPanel(show);
      if (show)
        return;
      // A pending hide is cancelled and cleared on hide, so it cannot close a later notification.
      if (this.hideNotfications != null)
        this.hideNotfications.Dispose();
      this.hideNotfications = null;
    }

    public void ShowNotification(string text)
    {
      if (this.hideNotfications != null)
        this.hideNotfications.Dispose();
      this.WillHide = false;
      this.ShowPanel(true);
      this.imageStatus.sprite = this.notifEmpty;
      this.imageStatus.SetNativeSize();
      this.labelStatus.text = text;
      // The label is turned off and re-enabled one frame later by a UniRx frame timer, so the new
      // text appears from the next frame.
      this.labelStatus.gameObject.SetActive(false);
      Observable.TimerFrame(1).Subscribe(_ => this.labelStatus.gameObject.SetActive(true));
    }

    public void MarkComplete(bool complete, float displayTime)
    {
      if (this.hideNotfications != null)
        this.hideNotfications.Dispose();
      this.WillHide = true;
      this.imageStatus.sprite = !complete ? this.notifIncomplete : this.notifDone;
      this.imageStatus.SetNativeSize();
      MasterAudio.PlaySound(!complete ? this.incompleteSound : this.completeSound);
      // When the panel animates, its transition time is subtracted from the display time so that
      // the hide transition fits inside it. For example, 3 s with a 0.5 s transition schedules the
      // hide after 2.5 s.
      if (this.animationSettings.Animate)
        displayTime -= this.animationSettings.TransitionTime;
      this.hideNotfications = Observable.Timer(TimeSpan.FromSeconds(displayTime)).Subscribe(_ => this.ShowPanel(false));
    }
  }
}
