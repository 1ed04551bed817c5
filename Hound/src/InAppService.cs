/*
 * Wraps one shared InAppPurchaseDialog in static helpers. Ready is polled repeatedly and drives a
 * state machine held in ready: request product info, wait for it, request ticket info, wait for
 * it; it returns the steps left, or -1 after any failure. Lookups, purchase and consume calls
 * swallow exceptions and report failure as null or false. Billing finds the first product with an
 * unconsumed ticket and wraps its label in a Purchase whose SKU Consume uses.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Services;

namespace Hound
{
	public static class InAppService
	{
		private static InAppPurchaseDialog inapp = new InAppPurchaseDialog();
		/// <summary>
		/// 0 not started, 1 waiting for product info, 2 product info done, 3 waiting for ticket
		/// info, 4 done, -1 error; -1 stays until Reset.
		/// </summary>
		private static int ready = 0;

		public static bool IsSupported()
		{
			return true;
		}

		// SKU は "セーブデータで使用" or バンドル版で課金ラベルの
		// SKUをとるのかわからんのでその両方に対応
		public static string GetPrice( string sku )
		{
			try
			{
				// Any exception from the lookup yields null.
				return inapp.ProductList[sku].Price;
			}
			catch
			{
			}
			return null;
		}

		public static string GetPrice( int index )
		{
			try
			{
				return inapp.ProductList[index].Price;
			}
			catch
			{
			}
			return null;
		}

		public static string GetName( string sku )
		{
			try
			{
				return inapp.ProductList[sku].Name;
			}
			catch
			{
			}
			return null;
		}

		public static string GetName( int index )
		{
			try
			{
				return inapp.ProductList[index].Name;
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// 購入情報取得動作をリセットする。
		/// </summary>
		public static void Reset()
		{
			ready = 0;
		}

		/// <summary>
		/// 課金サーバからの情報取得完了状態を調べる。
		/// 情報取得が未実行の場合はこの関数で実行される。
		/// </summary>
		/// <returns>
		/// 残りの処理段階数(0で完了)。ただし-1はエラーを示す。
		/// </returns>
		public static int Ready()
		{
			// エラー中はここに留まる
			if ( ready == 0 )
			{
				// When product info is already complete, the state moves to 2 and the ticket stage
				// starts in the same call.
				if ( !inapp.IsProductInfoComplete )
				{
					try
					{
						inapp.GetProductInfo( null );
						ready = 1;
					}
					catch
					{
						ready = -1;
					}
				}
				else
				{
					ready = 2;
				}
			}
			else if ( ready == 1 )
			{
				// Running or None keep the state at 1 for the next poll.
				var status = Status();

				switch ( status )
				{
					case InAppStatus.FinishOK:
						ready = 2;		// 成功
						break;

					case InAppStatus.FinishCancel:
					case InAppStatus.FinishError:
						ready = -1;		// キャンセル || エラー
						break;
				}
			}

			// A plain if rather than else-if, so reaching 2 above starts the ticket request in the
			// same call.
			if ( ready == 2 )
			{
				if ( !inapp.IsTicketInfoComplete )
				{
					try
					{
						inapp.GetTicketInfo();
						ready = 3;
					}
					catch
					{
						ready = -1;
					}
				}
				else
				{
					ready = 4;
				}
			}
			else if ( ready == 3 )
			{
				var status = Status();

				switch ( status )
				{
					case InAppStatus.FinishOK:
						ready = 4;		// 成功
						break;

					case InAppStatus.FinishCancel:
					case InAppStatus.FinishError:
						ready = -1;		// キャンセル || エラー
						break;
				}
			}

			if ( ready == -1 ) return -1;
			// Starting the product request leaves ready at 1, so Ready returns 3; it returns 0
			// once everything is done.
			return 4 - ready;
		}

		/// <summary>
		/// 指定したアイテムを商品リストから探し、課金ダイアログを表示する。
		/// </summary>
		/// <param name="sku">商品ID (バンドル版は課金ラベル)</param>
		/// <returns>発行に成功した場合は true、失敗は false</returns>
		public static bool Purchase( string sku )
		{
			try
			{
				inapp.Purchase( sku );
				return true;
			}
			catch
			{
			}
			return false;
		}

		public static bool Purchase( int index )
		{
			try
			{
				// By index, the product's Label is passed as the purchase identifier.
				inapp.Purchase( inapp.ProductList[index].Label );
				return true;
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// ゲームデータインストール後、一回も消費していない商品のチケットがあるかどうか調べる。
		/// </summary>
		/// <returns>チケットがあるなら Purchase を返す。なければ null。</returns>
		public static Purchase Billing()
		{
			// Only the first product with a consumable ticket is returned; calling again after
			// Consume finds the next.
			foreach ( InAppPurchaseProduct item in inapp.ProductList )
			{
				if ( item.ConsumableTicketCount > 0 )
				{
					return new Purchase( item.Label );
				}
			}
			return null;
		}

		/// <summary>
		/// 課金したチケットを消費する。
		/// </summary>
		/// <param name="purchase">Billing() で返されたPurchaseオブジェクト</param>
		/// <returns>成功なら true、失敗は false</returns>
		public static bool Consume( Purchase purchase )
		{
			try
			{
				inapp.Consume( purchase.SKU );
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// GetProductInfo, GetTicketInfo の実行結果を問い合わせる。
		/// </summary>
		/// <returns>
		/// 実行中なら InAppStatus.Running
		/// 成功なら InAppStatus.FinishOK
		/// キャンセルなら InAppStatus.FinishCancel
		/// 失敗なら InAppStatus.FinishError
		/// 実行していなければ InAppStatus.None
		/// </returns>
		public static InAppStatus Status()
		{
			// Aborted and Error both map to FinishError; any other state or result gives None.
			if ( inapp.State == Sce.PlayStation.Core.Environment.CommonDialogState.Running ) return InAppStatus.Running;
			if ( inapp.State == Sce.PlayStation.Core.Environment.CommonDialogState.Finished )
			{
				if ( inapp.Result == Sce.PlayStation.Core.Environment.CommonDialogResult.OK ) return InAppStatus.FinishOK;
				if ( inapp.Result == Sce.PlayStation.Core.Environment.CommonDialogResult.Cancel ) return InAppStatus.FinishCancel;
				if ( inapp.Result == Sce.PlayStation.Core.Environment.CommonDialogResult.Aborted || inapp.Result == Sce.PlayStation.Core.Environment.CommonDialogResult.Error ) return InAppStatus.FinishError;
			}
			return InAppStatus.None;
		}
	}
}
