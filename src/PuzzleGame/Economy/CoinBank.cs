using Learning;

namespace PuzzleGame.Economy
{
    /// <summary>
    /// The sliding puzzle's view of the one wallet that Learning.Accessories keeps in PlayerPrefs
    /// under "coins".
    /// </summary>
    public static class CoinBank
    {
        public static int Balance => Accessories.GetTotalCoins();

        public static void AwardCoinsSafe(int amount)
        {
            Accessories.SetTotalCoins(amount);
        }

        /// <summary>
        /// Spends only when the balance covers the amount; returns whether it did.
        /// </summary>
        public static bool SpendCoinsSafe(int amount)
        {
            if (Balance < amount) return false;
            Accessories.SetTotalCoins(-amount);
            return true;
        }
    }
}
