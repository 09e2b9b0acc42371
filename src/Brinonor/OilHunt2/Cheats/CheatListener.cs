/*
 * Opens a hidden cheat panel when enough fingers touch different screen corners at once. The panel
 * shown depends on the active scene. In the start menu it edits the saved count of levels won. In
 * the game scene it ties a slider and a text field both ways to the current level's oil progress.
 * Public methods are meant for UI buttons that change the level, clear the save file or end the
 * game early.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using Brinonor.OilHunt2;
using Brinonor.OilHunt2.Save;
using UnityEngine.SceneManagement;

namespace Brinonor.OilHunt2.Cheats {
    public class CheatListener : MonoBehaviour {
        [Header("Cheat setup")]
        [Range(0.1f, 0.5f)] public float targetRatio = 0.2f;
        /// <summary>
        /// Also the number of distinct corners that must be touched, not only the number of
        /// fingers.
        /// </summary>
        [Range(2, 4)] public int requiredTouchs = 2;
        [Header("Start Cheats")]
        public GameObject rootStart;
        public TMP_InputField lvlInput;
        [Header("Game Cheats")]
        public GameObject rootGame;
        public Slider levelSlider;
        public InputField levelInput;

        /// <summary>
        /// Set in Start as targetRatio of the shorter screen side; for example 0.2 on a 1080×1920
        /// screen gives 216 pixels.
        /// </summary>
        private float touchRadius;
        private Vector2[] comparePts;


        public void Start() {
            // Closing first leaves both panels hidden at startup, and Update then opens nothing
            // while either panel is showing.
            CloseCheats();
            touchRadius = targetRatio * Mathf.Min(Screen.width, Screen.height);
            comparePts = new[] { Vector2.zero, new Vector2(Screen.width, 0), new Vector2(0, Screen.height), new Vector2(Screen.width, Screen.height) };
        }

        public void Update() {
            // Opens once requiredTouchs fingers are down at once, each within touchRadius of a
            // different screen corner.
            if (Input.touchCount < requiredTouchs || rootStart.activeSelf || rootGame.activeSelf) return;
            int corners = 0;
            // Each corner counts once, however many touches are near it, so two fingers in one
            // corner do not count as two.
            foreach (var pt in comparePts) {
                foreach (var touch in Input.touches) {
                    if (Vector2.Distance(touch.position, pt) < touchRadius) {
                        corners++;
                        break;
                    }
                }
            }
            if (corners >= requiredTouchs) OpenCheats();
        }

        private void OpenCheats() {
            // Closing both panels first means only the panel for the current scene is left
            // showing.
            CloseCheats();
            switch (SceneManager.GetActiveScene().name) {
                case "StartMenu":
                    rootStart.SetActive(true);
                    lvlInput.text = AppManager.Instance.PlayerData.levelsWon.Value.ToString();
                    break;
                case "Game":
                    rootGame.SetActive(true);
                    var gm = GameManagerBase.Instance;
                    if (gm != null) {
                        if (levelSlider != null) {
                            levelSlider.value = gm.EnergyRatio.Value;
                            // The panel shows the energy ratio, and moving the slider writes oil
                            // collected as ratio times the level goal, e.g. 0.5 with a goal of 200
                            // gives 100. Both subscriptions end when the game manager is
                            // destroyed.
                            gm.EnergyRatio.ObserveEveryValueChanged(property => property.Value)
                                .TakeUntilDestroy(gm)
                                .Subscribe(f => {
                                    levelSlider.value = f;
                                });
                            levelSlider.OnValueChangedAsObservable()
                                .TakeUntilDestroy(gm)
                                .Subscribe(amount => {
                                    var gmV2 = GameManagerBase.Instance as GameManagerV2;
                                    if (gmV2 != null) {
                                        gmV2.PlayerOilCollected.Value = amount * gmV2.LevelOilGoal;
                                    }
                                });
                        }
                        if (levelInput != null) {
                            levelInput.text = gm.EnergyRatio.Value.ToString();
                            gm.EnergyRatio.ObserveEveryValueChanged(property => property.Value)
                                .TakeUntilDestroy(gm)
                                .Subscribe(f => {
                                    levelInput.text = f.ToString();
                                });
                            levelInput.OnValueChangedAsObservable()
                                .TakeUntilDestroy(gm)
                                .Subscribe(s => {
                                    var gmV2 = GameManagerBase.Instance as GameManagerV2;
                                    if (gmV2 == null) return;
                                    float amount;
                                    // Text that does not parse as a float is ignored, so the oil
                                    // amount changes only once the field holds a number.
                                    if (float.TryParse(s, out amount)) {
                                        gmV2.PlayerOilCollected.Value = amount * gmV2.LevelOilGoal;
                                    }
                                });
                        }
                    }
                    break;
            }
        }

        public void AddPlayerLevel(int add) {
            int val;
            // Text that is not an integer leaves everything unchanged. For example "5" with -10
            // gives -5, which SetPlayerLevel then clamps to 0.
            if (int.TryParse(lvlInput.text, out val)) {
                val += add;
                lvlInput.text = val.ToString();
                SetPlayerLevel();
            }
        }

        public void SetPlayerLevel() {
            var appManager = AppManager.Instance;
            if (appManager == null) return;

            int val;
            if (int.TryParse(lvlInput.text, out val)) {
                // Kept within 0 and the highest level any quest needs, then saved and written back
                // to the field so it shows the clamped value.
                val = Mathf.Clamp(val, 0, appManager.Quests.MaxLevelRequirement);
                appManager.PlayerData.levelsWon.Value = val;
                appManager.DataSave();
                lvlInput.text = val.ToString();
                // Refreshes the start menu's quest list so it matches the new level right away.
                if (StartMenu.Instance != null) {
                    StartMenu.Instance.DisplayQuests();
                }
            }
        }

        public void ClearPersistentSave() {
            // Deletes the Easy Save file named by EasySaveAdapter.persistentFile.
            ES2.Delete(EasySaveAdapter.persistentFile);
        }

        public void DebugGameEnd(bool didLose) {
            var gm = GameManagerBase.Instance;
            if (gm == null) return;
            // Ends the current game at once as a loss or a win, and does nothing when no game
            // manager exists.
            gm.DebugEndGame(didLose);
        }

        public void CloseCheats() {
            rootStart.SetActive(false);
            rootGame.SetActive(false);
        }
    }
}
