/*
 * Plain holder of a premium currency amount and its sync version.
 */
namespace ObriTro
{
	public class MPlayerSyncInfo
    {
		public int premium_currency;
		public uint sync_version;
    }
}
