/*
 * Shows a boolean reactive property as a two-position slider and writes user changes back to it. A
 * true value puts the slider at 1, or at 0 when zeroIsTrue is set. The value also picks the handle
 * sprite, label text and label color. When the user moves the slider, the property is updated and
 * data is saved through AppManager.
 */
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityToolbag.TextSource;

namespace Brinonor.OilHunt2
{
  public class UISliderToggle : MonoBehaviour
  {
    [SerializeField]
    protected Slider slider;
    [SerializeField]
    protected bool zeroIsTrue;
    [SerializeField]
    protected Image handle;
    [SerializeField]
    protected Sprite spriteOn;
    [SerializeField]
    protected Sprite spriteOff;
    [SerializeField]
    protected TextMeshProUGUI label;
    [SerializeField]
    [TextSourceId]
    protected string textOn;
    [SerializeField]
    [TextSourceId]
    protected string textOff;
    [SerializeField]
    protected Color labelColorOn;
    [SerializeField]
    protected Color labelColorOff;
    private UniRx.BoolReactiveProperty source;

    public void ConnectBoolReactive(UniRx.BoolReactiveProperty sourceProperty)
    {
      this.source = sourceProperty;
      // The slider listener is added only after the initial SetValue calls, so setting up the
      // slider from the property neither writes the value back nor saves.
      sourceProperty.TakeUntilDestroy(this).Subscribe(this.SetValue);
      this.SetValue(sourceProperty.Value);
      this.slider.onValueChanged.AddListener(this.HandleValueChanged);
    }

    private void HandleValueChanged(float sliderValue)
    {
      // Any value below 1 counts as the zero end; for example, 0.6 with zeroIsTrue off gives
      // false.
      this.source.Value = sliderValue < 1 ? this.zeroIsTrue : !this.zeroIsTrue;
      AppManager.Instance.DataSave();
    }

    private void SetValue(bool state)
    {
      int sliderValue = 0;
      Sprite sprite = !state ? this.spriteOff : this.spriteOn;
      string textSourceId = !state ? this.textOff : this.textOn;
      string text = TextSource.Instance.GetText(textSourceId, textSourceId);
      Color color = !state ? this.labelColorOff : this.labelColorOn;
      switch (state)
      {
        case false:
          sliderValue = !this.zeroIsTrue ? 0 : 1;
          break;
        case true:
          sliderValue = !this.zeroIsTrue ? 1 : 0;
          break;
      }
      // Each target is optional: a missing slider, handle, sprite or label is skipped.
      if (this.slider != null)
        this.slider.value = sliderValue;
      if (this.handle != null && sprite != null)
        this.handle.sprite = sprite;
      if (this.label == null)
        return;
      this.label.text = text;
      this.label.color = color;
    }
  }
}
