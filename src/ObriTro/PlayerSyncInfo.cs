/*
 * Plain holder of currency balances split by source, a spending sequence number and a rank.
 */
namespace ObriTro
{
	public class PlayerSyncInfo
    {
        public int primary_currency;

        public int arena_coin;

        public uint seq_spending_transaction;

        public int primary_currency_free;

        public int primary_currency_purchased;

        public int total_primary_currency_purchased;

        public int vip_rank;

    }
}
