/*
 * Checks the store panel and purchases. OpenStore marks the tutorial done, boots and opens the
 * panel. StandInStore's Prices set the price each pack shows, and PayNextPurchase decides whether
 * the next purchase is paid; an unpaid one is reported as UserCancelled. The tests cover the price
 * and count labels, a failed purchase, a paid one with its analytics, a store with systems
 * disabled, and the No Ads offer on game over.
 */
using System.Collections.Generic;
using Brinonor.OilHunt2;
using Brinonor.OilHunt2.Ads;
using GameAnalyticsSDK;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityToolbag;
using Xunit;

namespace Tests
{
	public class StoreTests : GameTest
	{
		/// <summary>Boots to the menu with the tutorial done and opens the store panel.</summary>
		static AppManager OpenStore()
		{
			new SaveManager().SetValue("TutorialComplete", true);
			AppManager app = Boot();
			Frames(2);
			Click("Canvas/Buttons/Store");
			Frames(30);
			return app;
		}

		[Fact]
		public void StoreShowsEachPacksPriceAndCount()
		{
			// PackSmall gets no price here and is still expected to show $0.99.
			StandInStore.Prices["PackMedium"] = 2.49m;
			StandInStore.Prices["PackLarge"] = 4.99m;
			StandInStore.Prices["NoAds"] = 1.99m;
			OpenStore();

			Assert.Equal("$0.99", Text("Canvas/Store/Small/Price"));
			Assert.Equal("5", Text("Canvas/Store/Small/Count"));
			Assert.Equal("$2.49", Text("Canvas/Store/Medium/Price"));
			Assert.Equal("15", Text("Canvas/Store/Medium/Count"));
			Assert.Equal("$4.99", Text("Canvas/Store/Large/Price"));
			Assert.Equal("40", Text("Canvas/Store/Large/Count"));
			Assert.Equal("$1.99", Text("Canvas/Store/No Ads/Price"));
		}

		[Fact]
		public void UnpaidPurchaseFailsChangesNothingAndRefusesASecondMeanwhile()
		{
			AppManager app = OpenStore();
			int tokens = app.PlayerData.continueTokenCount.Value;
			List<string> errors = new List<string>();
			bool paid = false;
			app.Store.OnPurchaseError += (id, reason) => errors.Add(id + "|" + reason);
			app.Store.OnPurchaseSuccess += id => paid = true;

			// Medium is clicked while Small is still pending. Only one error, for PackSmall, may
			// be recorded, so the second purchase is refused rather than queued.
			Click("Canvas/Store/Small");
			Click("Canvas/Store/Medium");
			Frames(2);

			Assert.Equal(new[] { "PackSmall|UserCancelled" }, errors);
			// The analytics error uses the lower-case item id pack_small, while the store event
			// uses PackSmall.
			Assert.Contains((GAErrorSeverity.Info, "PurchaseFail|pack_small|UserCancelled"), GameAnalytics.ErrorEvents);
			Assert.False(paid);
			Assert.Equal(tokens, app.PlayerData.continueTokenCount.Value);
			Assert.Equal(tokens, new SaveManager().LoadData().continueTokens);
			Assert.NotEqual(AdTier.NoAds, app.Ads.PlayerTier);
			Assert.False(new SaveManager().GetValue("HasPurchased", false, true));
			Assert.Empty(GameAnalytics.BusinessEvents);
		}

		[Fact]
		public void PaidPurchaseGivesTheTokensAndNoAdsWhichARestartKeeps()
		{
			AppManager app = OpenStore();
			int tokens = app.PlayerData.continueTokenCount.Value;
			string bought = null;
			app.Store.OnPurchaseSuccess += id => bought = id;

			StandInStore.PayNextPurchase = true;
			Click("Canvas/Store/Large");
			Frames(2);

			Assert.Equal("PackLarge", bought);
			// The large pack adds 40 tokens, both in memory and in the save, and the purchase also
			// sets the tier to NoAds.
			Assert.Equal(tokens + 40, app.PlayerData.continueTokenCount.Value);
			Assert.Equal(tokens + 40, new SaveManager().LoadData().continueTokens);
			Assert.Equal(AdTier.NoAds, app.Ads.PlayerTier);
			var sale = Assert.Single(GameAnalytics.BusinessEvents);
			// The single business event's currency, amount, item type, id and cart are compared as
			// one tuple, and its signature must appear inside its receipt.
			Assert.Equal(("USD", 40, "PackLarge", "pack_large", "Store"), (sale.currency, sale.amount, sale.itemType, sale.itemId, sale.cartType));
			Assert.Contains(sale.signature, sale.receipt);

			// A restart keeps the purchase, and HasPurchased alone keeps the ads off.
			new SaveManager().SetValue("AdTier", (int)AdTier.ShowAds, true);
			EngineLoop.Reset();
			// Repeats the constructor's registration after this mid-test Reset, before booting a
			// second time.
			Example.Builders.Register();
			app = Boot();

			Assert.True(app.Store.HasPurchased);
			Assert.Equal(AdTier.NoAds, app.Ads.PlayerTier);
		}

		[Fact]
		public void StoreIsSkippedWithDisabledSystemsAndAPurchaseThenShowsTheModal()
		{
			// Sets disableSystems on the App Manager prefab before boot. The store must then stay
			// uninitialized, with No Ads not interactable and empty prices.
			Example.Builders.Set(EngineLoop.Prefabs["App Manager"].GetComponent<AppManager>(), "disableSystems", true);
			AppManager app = OpenStore();

			Assert.False(app.Store.IsInitialized);
			Assert.False("Canvas/Store/No Ads".FindByScenePath().GetComponent<Button>().interactable);
			Assert.Equal(string.Empty, Text("Canvas/Store/Small/Price"));

			// A purchase with a null id on the uninitialized store must open the modal labelled
			// Store unavailable.
			app.Store.InitiatePurchase(null);

			Assert.True(app.Modal.IsShowing);
			Assert.Equal("Store unavailable", Text("App Manager/Canvas/Modal/Label"));
		}

		[Fact]
		public void GameOverOfferSellsNoAdsAndEndsAsBought()
		{
			new SaveManager().SetValue("TutorialComplete", true);
			AppManager app = Boot();
			SceneManager.LoadScene("Game");
			Frames(300);
			bool didBuy = false;
			// Opens the offer directly and observes its response through a subscription. Paying
			// for No Ads must emit true, set NoAds and close game over.
			GameUI.Instance.GameOver.ShowOfferWaitResponse().Subscribe(b => didBuy = b);
			Frames(2);

			StandInStore.PayNextPurchase = true;
			Click("Canvas/Game Over/Offer/No Ads");
			Frames(2);

			Assert.True(didBuy);
			Assert.Equal(AdTier.NoAds, app.Ads.PlayerTier);
			Assert.False(GameUI.Instance.GameOver.IsShowing);
		}
	}
}
