using System.IO;
using System.Reflection;
using Calterex;
using Sce.PlayStation.Core.Services;
using Xunit;

namespace Tests
{
	[Collection("game")]
	public class ShopTests
	{
		// A new player starts with 30 coins and 3 continues; the shop sells 1 continue for 10 coins
		// and 5 for 40.
		[Fact]
		public void BuyingAContinueInTheShopSpendsCoinsAndSavesTheCount()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				var game = Host.Run(Host.ToModeMenu +
					"tap 438 272\nwait 150\n" +		// mode button 4: the shop
					"tap 404 416\nwait 60\n" +		// continue kabu: the item dialog
					"tap 472 450\nwait 30\n" +		// the first offer: 1 for 10 coins
					"tap 545 384\nwait 150\n" +		// YES: bought
					"tap 545 274\nwait 30\n" +		// OK
					"tap 630 112\nwait 60\n" +		// close the item dialog
					"quit\n", "en-US", entry);
				server.Kill();

				Assert.IsType<SceneShop>(game.SceneManager().CurrentScene());
				Assert.Null(game.SceneManager().SubScene(CalterexTypes.DIALOG_ITEM1));
				Assert.Equal(20, game.SaveData().GetCoin());
				Assert.Equal(4, game.SaveData().GetContinueKabu());
			}
		}

		[Fact]
		public void BuyingWithTooFewCoinsOffersTheCoinDialogAndBuysNothing()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				var game = Host.Run(Host.ToModeMenu +
					"tap 438 272\nwait 150\n" +		// mode button 4: the shop
					"tap 404 416\nwait 60\n" +		// continue kabu: the item dialog
					"tap 472 144\nwait 30\n" +		// the third offer: 5 for 40 coins
					"tap 545 384\nwait 150\n" +		// YES: not enough coins, buy coins?
					"tap 545 384\nwait 100\n" +		// YES: the coin dialog
					"quit\n", "en-US", entry);
				server.Kill();

				Assert.IsType<DialogCoins>(game.SceneManager().SubScene(CalterexTypes.DIALOG_COINS));
				Assert.Equal(30, game.SaveData().GetCoin());
				Assert.Equal(3, game.SaveData().GetContinueKabu());
			}
		}

		// The stand-in store never takes a payment: the purchase comes back canceled, which the
		// game reports as a connection error and goes back to the title.
		[Fact]
		public void AnUnpaidCoinPurchaseBuysNothing()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				var game = Host.Run(Host.ToModeMenu +
					"tap 438 272\nwait 150\n" +		// mode button 4: the shop
					"tap 268 416\nwait 60\n" +		// coins: the coin dialog
					"tap 395 450\nwait 60\n" +		// the 1-coin pack: the store answers canceled
					"tap 516 272\nwait 100\n" +		// the connection error: OK
					"quit\n", "en-US", entry);
				server.Kill();

				Assert.IsType<SceneTitle>(game.SceneManager().CurrentScene());
				Assert.Equal(30, game.SaveData().GetCoin());
				Assert.Null(game.InAppBilling());
			}
		}

		[Fact]
		public void APaidCoinPurchaseAddsThePackAndConsumesTheTicket()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				InAppPurchaseDialog.TestPurchaseSucceeds = true;
				try
				{
					var game = Host.Run(Host.ToModeMenu +
						"tap 438 272\nwait 150\n" +		// mode button 4: the shop
						"tap 268 416\nwait 60\n" +		// coins: the coin dialog
						"tap 395 298\nwait 60\n" +		// the 5-coin pack: paid, sent to the server
						"tap 545 274\nwait 30\n" +		// the new coin count: OK
						"tap 706 112\nwait 60\n" +		// close the coin dialog
						"quit\n", "en-US", entry);
					server.Kill();

					Assert.IsType<SceneShop>(game.SceneManager().CurrentScene());
					Assert.Null(game.SceneManager().SubScene(CalterexTypes.DIALOG_COINS));
					Assert.Equal(35, game.SaveData().GetCoin());
					Assert.Null(game.InAppBilling());
				}
				finally
				{
					InAppPurchaseDialog.TestPurchaseSucceeds = false;
				}
			}
		}

		// A new player has three presents: 10 coins, an avatar part and the first login bonus of
		// 3 coins.
		[Fact]
		public void ReceivingOnePresentSavesItsCoinsAndTheCountLeft()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				var game = Host.Run(Host.ToModeMenu +
					"tap 157 68\nwait 150\n" +		// mode button 9: the presents
					"tap 358 150\nwait 60\n" +		// the first row's receive button: 10 coins
					"tap 545 274\nwait 30\n" +		// OK
					"tap 140 484\nwait 100\n" +		// back: the mode menu
					"quit\n", "en-US", entry);
				server.Kill();

				Assert.IsType<SceneMode>(game.SceneManager().CurrentScene());
				Assert.Equal(40, game.SaveData().GetCoin());
				Assert.Equal(2, game.SaveData().GetPresent());
			}
		}

		[Fact]
		public void ReceivingAllPresentsSavesTheirCoinsAndNoneLeft()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				var game = Host.Run(Host.ToModeMenu +
					"tap 157 68\nwait 150\n" +		// mode button 9: the presents
					"tap 200 272\nwait 60\n" +		// receive all
					"tap 545 274\nwait 30\n" +		// OK
					"tap 140 484\nwait 100\n" +		// back: the mode menu
					"quit\n", "en-US", entry);
				server.Kill();

				Assert.IsType<SceneMode>(game.SceneManager().CurrentScene());
				Assert.Equal(43, game.SaveData().GetCoin());
				Assert.Equal(0, game.SaveData().GetPresent());
			}
		}
	}
}
