// Billing stand-in for iap_pay (the app store is not on this machine): it answers unpaid.
namespace app_store
{
	public static class store
	{
		// only a test's own call may set it
		public static bool pays;
		public static bool buy(string product) { return pays; }
	}
}
