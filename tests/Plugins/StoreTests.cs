using EvdaFen.Services.Iap;
using Xunit;

namespace Tests.Plugins
{
	public class StoreTests
	{
		// The store the game picks on this platform never sells: a purchase fails and nothing is
		// reported as bought.
		[Fact]
		public void PurchaseOnThisPlatformFailsUnpaid()
		{
			IapService store = IapService.Instantiate();
			int succeeded = 0, failed = 0;
			store.PurchaseSucceeded += (sender, e) => succeeded++;
			store.PurchaseFailed += (sender, e) => failed++;

			store.Init("key");
			store.RegisterProducts(new[] { "gem_pack" });
			store.Purchase("gem_pack");

			Assert.False(store.Available);
			Assert.Equal(0, succeeded);
			Assert.Equal(1, failed);
		}
	}
}
