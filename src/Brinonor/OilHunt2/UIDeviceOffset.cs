/*
 * Shifts a RectTransform by a per-device offset. Awake records the original anchored position.
 * Start looks up the running device model in the Android list and moves the rect to that position
 * plus the matching offset.
 */
using System;
using UnityEngine;
using UnityToolbag;

namespace Brinonor.OilHunt2
{
  public class UIDeviceOffset : MonoBehaviour
  {
    [SerializeField]
    protected RectTransform rect;
    [Reorderable]
    [SerializeField]
    protected DeviceOffsetIOS[] offsetsIOS;
    [Reorderable("Device", true, true)]
    [SerializeField]
    protected DeviceOffsetAndroid[] offsetsAndroid;
    private Vector2 originalPosition;

    private void Reset()
    {
      this.rect = GetComponent<RectTransform>();
    }

    private void Awake()
    {
      if (this.rect == null)
        this.rect = GetComponent<RectTransform>();
      // Without a RectTransform the component disables itself, so Start does not run.
      if (this.rect == null)
        this.enabled = false;
      else
        this.originalPosition = this.rect.anchoredPosition;
    }

    private void Start()
    {
      string deviceModel = SystemInfo.deviceModel;
      // A model reported as n/a leaves the rect unmoved.
      if (deviceModel.Equals("n/a"))
        return;
      foreach (DeviceOffsetAndroid device in this.offsetsAndroid)
      {
        // Only the first entry whose name equals the model exactly is applied.
        if (device.deviceName.Equals(deviceModel))
        {
          this.ApplyOffset(device.offset);
          break;
        }
      }
    }

    private void ApplyOffset(Vector2 offset)
    {
      if (this.rect == null)
        return;
      // The offset is added to the stored original position rather than the current one, so
      // repeated calls do not accumulate.
      this.rect.anchoredPosition = this.originalPosition + offset;
    }

    [Serializable]
    public struct DeviceOffsetAndroid
    {
      public string deviceName;
      public Vector2 offset;
    }

    [Serializable]
    public struct DeviceOffsetIOS
    {
      public int generation;
      public Vector2 offset;
    }
  }
}
