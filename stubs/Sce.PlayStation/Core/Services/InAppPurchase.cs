// Stand-in for the PlayStation Mobile SDK: in-app purchase (Sce.PlayStation.Core.Services).
// A store that answers at once and where nothing is ever paid for: product and ticket requests
// finish with OK, Purchase finishes with Canceled (unless a test turns TestPurchaseSucceeds on),
// so every ConsumableTicketCount stays 0.
using System;
using System.Collections;
using System.Collections.Generic;
using Sce.PlayStation.Core.Environment;

namespace Sce.PlayStation.Core.Services
{
	public class InAppPurchaseProduct
	{
		internal InAppPurchaseProduct( string label )
		{
			Label = label;
			Name = label;
			Price = "";
		}

		/// <summary>
		/// The product's label in the store (e.g. "COIN01").
		/// </summary>
		public string Label { get; private set; }

		/// <summary>
		/// The product's name; the stand-in uses the label.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// The price text; the stand-in store has no prices and gives "".
		/// </summary>
		public string Price { get; private set; }

		/// <summary>
		/// Tickets bought and not yet consumed.
		/// </summary>
		public int ConsumableTicketCount { get; internal set; }
	}

	public class InAppPurchaseProductList : IEnumerable<InAppPurchaseProduct>
	{
		private readonly List<InAppPurchaseProduct> products = new List<InAppPurchaseProduct>();

		internal InAppPurchaseProductList()
		{
		}

		/// <summary>
		/// Throws ArgumentOutOfRangeException outside the list.
		/// </summary>
		public InAppPurchaseProduct this[int index]
		{
			get { return products[index]; }
		}

		/// <summary>
		/// Throws KeyNotFoundException for a label not in the list.
		/// </summary>
		public InAppPurchaseProduct this[string label]
		{
			get
			{
				InAppPurchaseProduct product = Find( label );
				if ( product == null )
				{
					throw new KeyNotFoundException( "No product labelled " + label );
				}
				return product;
			}
		}

		public IEnumerator<InAppPurchaseProduct> GetEnumerator()
		{
			return products.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		internal InAppPurchaseProduct Find( string label )
		{
			return products.Find( p => p.Label == label );
		}

		internal void Add( InAppPurchaseProduct product )
		{
			products.Add( product );
		}
	}

	public class InAppPurchaseDialog : IDisposable
	{
		/// <summary>
		/// The products the store sells when GetProductInfo is asked for all of them (null): the
		/// coin packs the game's code names.
		/// </summary>
		internal static readonly string[] DefaultLabels = { "COIN01", "COIN05", "COIN10", "COIN20", "COIN50", "COIN80" };

		/// <summary>
		/// Only for tests: when true, Purchase succeeds (Result OK) and adds a ticket to the
		/// product. Default false: the stand-in store never takes a payment.
		/// </summary>
		public static bool TestPurchaseSucceeds;

		public InAppPurchaseDialog()
		{
			ProductList = new InAppPurchaseProductList();
		}

		public CommonDialogState State { get; private set; }

		public CommonDialogResult Result { get; private set; }

		/// <summary>
		/// Empty until GetProductInfo.
		/// </summary>
		public InAppPurchaseProductList ProductList { get; private set; }

		public bool IsProductInfoComplete { get; private set; }

		public bool IsTicketInfoComplete { get; private set; }

		/// <summary>
		/// Fetches the products with these labels (all products for null); finishes at once with
		/// OK.
		/// </summary>
		public void GetProductInfo( string[] labels )
		{
			CheckNotRunning();
			var list = new InAppPurchaseProductList();
			foreach ( string label in labels ?? DefaultLabels )
			{
				if ( label != null && list.Find( label ) == null )
				{
					InAppPurchaseProduct old = ProductList.Find( label );
					list.Add( old ?? new InAppPurchaseProduct( label ) );
				}
			}
			ProductList = list;
			IsProductInfoComplete = true;
			Finish( CommonDialogResult.OK );
		}

		/// <summary>
		/// Fetches the ticket counts; finishes at once with OK (the counts are those kept here).
		/// </summary>
		public void GetTicketInfo()
		{
			CheckNotRunning();
			IsTicketInfoComplete = true;
			Finish( CommonDialogResult.OK );
		}

		/// <summary>
		/// Finishes at once: Canceled (the user never pays), or OK with one more ticket when
		/// TestPurchaseSucceeds is set. A label not in ProductList finishes with Error.
		/// </summary>
		public void Purchase( string label )
		{
			CheckNotRunning();
			InAppPurchaseProduct product = ProductList.Find( label );
			if ( product == null )
			{
				Finish( CommonDialogResult.Error );
			}
			else if ( TestPurchaseSucceeds )
			{
				product.ConsumableTicketCount++;
				Finish( CommonDialogResult.OK );
			}
			else
			{
				Finish( CommonDialogResult.Canceled );
			}
		}

		/// <summary>
		/// Uses up one ticket of the product: OK, or Error when it has none.
		/// </summary>
		public void Consume( string label )
		{
			CheckNotRunning();
			InAppPurchaseProduct product = ProductList.Find( label );
			if ( product == null || product.ConsumableTicketCount <= 0 )
			{
				Finish( CommonDialogResult.Error );
			}
			else
			{
				product.ConsumableTicketCount--;
				Finish( CommonDialogResult.OK );
			}
		}

		public void Dispose()
		{
		}

		private void Finish( CommonDialogResult result )
		{
			Result = result;
			State = CommonDialogState.Finished;
		}

		private void CheckNotRunning()
		{
			if ( State == CommonDialogState.Running )
			{
				throw new InvalidOperationException( "A request is already running" );
			}
		}
	}
}
