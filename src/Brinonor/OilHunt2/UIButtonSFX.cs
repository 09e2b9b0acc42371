using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Brinonor.OilHunt2
{
  public class UIButtonSFX : MonoBehaviour
  {
    [SerializeField]
    protected string sound = "UI_Button";

    /// <summary>
    /// Adds the click sound to a Button on the same object. Without a Button it does nothing.
    /// </summary>
    private void Start()
    {
      Button component = ((Component) this).GetComponent<Button>();
      if ((Object) component == (Object) null)
        return;
      ((UnityEvent) component.onClick).AddListener(new UnityEngine.Events.UnityAction(this.HandleOnClick));
    }

    private void HandleOnClick()
    {
      MasterAudio.PlaySound(this.sound, 1f, new float?(), 0.0f, (string) null, false, false);
    }
  }
}
