/*
 * Binds the in-game HUD to the game manager's reactive values. On its first enable it takes the
 * GameManagerBase singleton; if there is none, the HUD deactivates itself. Otherwise it subscribes
 * the oil fill bar, the pause panel and the debug labels, and hides the continue and game-over
 * panels. Start publishes the static Instance and prepares the token counter hidden. The panels
 * are exposed through read-only properties for other code to drive.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using TMPro;
using DG.Tweening;
using UnityToolbag;
using HedgehogTeam.EasyTouch;
using System;
namespace Brinonor.OilHunt2
{
    public class GameUI : MonoBehaviour
    {
        [SerializeField]
        protected UICaveRun caveRun;
        [SerializeField]
        protected UIPause pauseUI;
        [SerializeField]
        protected Button pauseButton;
        [SerializeField]
        protected UIContinue continueUI;
        [SerializeField]
        protected UIGameOver gameOver;
        [SerializeField]
        protected GameObject mainUI;
        [SerializeField]
        protected UITokenCounter tokenCounter;
        [SerializeField]
        protected Image oilRatio;
        [SerializeField]
        protected TextMeshProUGUI labelOilRatio;

        [SerializeField]
        [Header("Debug Labels")]
        protected Text labelEnergy;
        [SerializeField]
        protected Text labelOilCollected;
        private string textEnergy;
        private string textOilCollected;

        public static GameUI Instance { get; protected set; }

        private GameManagerBase manager;

        public UICaveRun CaveRun { get { return caveRun; } }
        public UIContinue Continue { get { return continueUI; } }
        public UIGameOver GameOver { get { return gameOver; } }
        public UIPause PauseUI { get { return pauseUI; } }
        public Button PauseButton { get { return pauseButton; } }

        /// <summary>
        /// In Unity, Start runs after the first OnEnable, so Instance is only set once the
        /// subscriptions already exist.
        /// </summary>
        void Start()
        {
            Instance = this;
            if (tokenCounter != null)
            {
                tokenCounter.Setup();
                tokenCounter.Show(false);
            }
        }

        void OnDestroy()
        {
            Instance = null;
        }

        /// <summary>
        /// The fill amount takes the raw value, but the label clamps it first. For example, 0.456
        /// shows "45%" and 1.2 shows "100%".
        /// </summary>
        private void SetOilRatio(float f)
        {
            oilRatio.fillAmount = f;
            int ratio = Mathf.FloorToInt(Mathf.Clamp01(f) * 100f);
            labelOilRatio.text = String.Format("{0}%", ratio);
        }

        void OnEnable()
        {
            // The manager is cached after the first successful enable, so later re-enables return
            // here and do not subscribe a second time.
            if (manager != null)
            {
                return;
            }
            manager = GameManagerBase.Instance;
            if (manager == null)
            {
                gameObject.SetActive(false);
                return;
            }
            SetOilRatio(0f); //fill it as nothing before the game starts
            manager.EnergyRatio
                .TakeUntilDestroy(this)
                .Subscribe(SetOilRatio);

            manager.GamePaused
                .Subscribe(pauseUI.ShowPanel);

            if (continueUI != null)
            {
                continueUI.ShowPanel(false);
            }

            if (gameOver != null)
            {
                gameOver.ShowPanel(false);
            }
            // The label text set in the editor is captured once as a prefix. For example, "Energy"
            // then becomes "Energy: 4".
            if (string.IsNullOrEmpty(textEnergy))
            {
                textEnergy = labelEnergy.text;
            }
            if (string.IsNullOrEmpty(textOilCollected))
            {
                textOilCollected = labelOilCollected.text;
            }

            // Energy is rounded up and never shown below zero. For example, 3.2 shows 4 and -1.5
            // shows 0. Oil collected is rounded up without that floor.
            manager.PlayerEnergy
                .TakeUntilDestroy(this)
                .SubscribeToText(labelEnergy, f => string.Format("{0}: {1}", textEnergy, Mathf.Max(Mathf.CeilToInt(f), 0).ToString("D")));
            manager.PlayerOilCollected
                .TakeUntilDestroy(this)
                .SubscribeToText(labelOilCollected, f => string.Format("{0}: {1}", textOilCollected, Mathf.CeilToInt(f).ToString("D")));
        }
    }
}
