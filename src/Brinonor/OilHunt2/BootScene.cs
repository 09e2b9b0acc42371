using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using Brinonor.OilHunt2.Ads;

namespace Brinonor.OilHunt2 {
    public class BootScene : MonoBehaviour {
        [SerializeField] protected bool loadAdTest;
        AsyncOperation loadScene;
        [SerializeField] protected float loadGracePeriod = 3f;
        [SerializeField] protected float timeout = 60f;

        private void Awake() {
            Debug.LogFormat("Boot scene awake: {0}", Time.realtimeSinceStartup);
        }

        void Start() {
            Debug.LogFormat("Boot Scene Start: {0}", Time.realtimeSinceStartup);
            Observable
                .Timer(TimeSpan.FromSeconds(loadGracePeriod))
                .TakeUntilDestroy(this)
                .Subscribe(l => {
                    StartCoroutine(WaitForAppInitialized());
                });
        }

        IEnumerator WaitForAppInitialized() {
            Debug.LogFormat("Load grace period complete: {0}", Time.realtimeSinceStartup);
            var appManager = AppManager.Instance;
            while (!appManager.IsInitialized) {
                yield return null;
            }

            AppManager.Initialize(InitBoot);
        }

        void InitBoot() {
            Debug.LogFormat("Boot init: {0}", Time.realtimeSinceStartup);
            var appManager = AppManager.Instance;
            string destinationScene = "StartMenu";

            bool activateScene = false;

            var showBootAd = appManager.Ads.PlayerTier != AdTier.NoAds;
            if (appManager.PlayerData.firstBoot) {
                appManager.AnalyticsEvent("GameLoad.FirstBoot");
                showBootAd = false;
                appManager.PlayerData.firstBoot = false;
                appManager.DataSave();
            }
#if UNITY_EDITOR

            if (loadAdTest) {
                destinationScene = "GameDataAdTest";
                activateScene = false;
            }
#endif
            loadScene = SceneManager.LoadSceneAsync(destinationScene);
            loadScene.allowSceneActivation = activateScene;
            if (activateScene) return;
            if (showBootAd == false) {
                SocialLogin();
                return;
            }

            Observable
                .Timer(TimeSpan.FromSeconds(timeout))
                .TakeUntilDestroy(this)
                .Subscribe(t => {
                    Debug.LogFormat("Boot Timeout, {0}", Time.time);
                    SocialLogin();
                });

            AdManager adManager = AppManager.Instance.Ads;
            adManager.LoadAd(AdType.BootAd)
                .TakeUntilDestroy(this)
                .Subscribe(status => {
                    Debug.LogFormat("Ad load returned {0}", status);
                    if (status == AdStatus.Ready) {
                        adManager.ShowAd(AdType.BootAd)
                            .TakeUntilDestroy(this)
                            .Subscribe();
                    }
                    SocialLogin();
                });
        }

        void SocialLogin() {
            Debug.Log("Load Start Menu");
            AppManager.Instance.SetParameter("FromBoot", true);
            loadScene.allowSceneActivation = true;
        }
    }
}
