/*
 * Maps the Escape key to the most recently enabled back button. Enabled instances are kept on a
 * shared static stack, and only the one on top responds. Responding runs the configured UnityEvent
 * and then the click of a Button on the same object, if there is one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Brinonor.OilHunt2
{
  public class UIBackButton : MonoBehaviour
  {
    private static readonly Stack<UIBackButton> stack = new Stack<UIBackButton>();
    [SerializeField]
    protected UnityEvent action;
    private Button target;

    private void Start()
    {
      this.target = GetComponent<Button>();
    }

    private void OnEnable()
    {
      UIBackButton.stack.Push(this);
    }

    private void OnDisable()
    {
      // Removes this button wherever it stands, so buttons may be disabled in any order.
      UIBackButton[] buttons = UIBackButton.stack.ToArray();
      UIBackButton.stack.Clear();
      // ToArray lists the stack top first, so pushing back from the last element restores the
      // original order without this button.
      for (int index = buttons.Length - 1; index >= 0; --index)
      {
        if (buttons[index] != this)
          UIBackButton.stack.Push(buttons[index]);
      }
    }

    protected void Execute()
    {
      if (this.action != null)
        this.action.Invoke();
      if (this.target == null)
        return;
      this.target.onClick.Invoke();
    }

    private void Update()
    {
      // Peek cannot find an empty stack here, because this instance was pushed in OnEnable and
      // stays on the stack while enabled.
      if (!Input.GetKeyDown(KeyCode.Escape) || UIBackButton.stack.Peek() != this)
        return;
      this.Execute();
    }
  }
}
