/*
 * Speech bubble panel placed at a viewport point. SetDialogue measures the text height for the
 * canvas width and sets the text. SetPosition then moves the tail and its shadow to that point and
 * stretches the bubble above it. Setup must run first, since it caches the bubble's horizontal
 * offsets and the tail height that SetPosition reuses.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Brinonor.OilHunt2
{
  public class UIDialogue : UIPanel
  {
    [SerializeField]
    protected Canvas canvas;
    [SerializeField]
    protected TextMeshProUGUI labelDialogue;
    [SerializeField]
    protected RectTransform tBubble;
    [SerializeField]
    protected RectTransform tTail;
    [SerializeField]
    protected RectTransform tTailShadow;
    [SerializeField]
    protected float labelYOffset = 80f;
    [SerializeField]
    protected float labelYMin = 80f;
    [SerializeField]
    protected Vector2 shadowOffset;
    private Vector2 xOffsets;
    private Vector2 canvasSize;
    private float tailHeight;
    private float textHeight;

    public GameObject GO { get; protected set; }

    public string Text
    {
      get
      {
        return this.labelDialogue.text;
      }
    }

    protected override void Setup()
    {
      this.GO = this.gameObject;
      this.xOffsets = new Vector2(this.tBubble.offsetMin.x, this.tBubble.offsetMax.x);
      this.tailHeight = this.tTail.sizeDelta.y;
      base.Setup();
    }

    public void SetDialogue(string text, Vector2 viewportPos)
    {
      this.canvasSize = this.canvas.GetComponent<RectTransform>().sizeDelta;
      // Preferred height is measured for a width of the canvas width minus 200 units. The height
      // is kept and reused by later SetPosition calls.
      this.textHeight = this.labelDialogue.GetPreferredValues(text, this.canvasSize.x - 200f, 0.0f).y;
      this.labelDialogue.text = text;
      this.SetPosition(viewportPos);
    }

    public void SetPosition(Vector2 viewportPos)
    {
      // Viewport coordinates in the range 0 to 1 become canvas units; for example, (0.5, 0.25) on
      // a 1080 by 1920 canvas gives (540, 480).
      viewportPos.x *= this.canvasSize.x;
      viewportPos.y *= this.canvasSize.y;
      this.tTail.anchoredPosition = viewportPos;
      this.tTailShadow.anchoredPosition = viewportPos + this.shadowOffset;
      // The bubble's bottom is tailHeight plus labelYMin above the point, and the bubble is
      // textHeight plus labelYOffset tall. With a 40-unit tail, the defaults of 80 and text 120
      // units high, y = 480 gives a bottom of 600 and a top of 800.
      Vector2 offsetMin = new Vector2(this.xOffsets.x, viewportPos.y + this.tailHeight + this.labelYMin);
      Vector2 offsetMax = new Vector2(this.xOffsets.y, offsetMin.y + this.textHeight + this.labelYOffset);
      this.tBubble.offsetMin = offsetMin;
      this.tBubble.offsetMax = offsetMax;
    }
  }
}
