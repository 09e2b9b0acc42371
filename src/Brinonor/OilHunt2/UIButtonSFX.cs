/*
 * Plays a MasterAudio sound group, UI_Button unless changed, whenever the Button on the same
 * object is clicked. Without a Button it does nothing.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

namespace Brinonor.OilHunt2
{
  public class UIButtonSFX : MonoBehaviour
  {
    [SerializeField]
    protected string sound = "UI_Button";

    private void Start()
    {
      Button button = GetComponent<Button>();
      if (button == null)
        return;
      button.onClick.AddListener(this.HandleOnClick);
    }

    private void HandleOnClick()
    {
      MasterAudio.PlaySound(this.sound);
    }
  }
}
