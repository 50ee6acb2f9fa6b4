using System.Collections.Generic;

namespace EvteTo.SSOAuthentication
{
    /// <summary>
    /// Remembers the nonces seen inside the tolerance window, so that a request cannot be replayed.
    /// </summary>
    public class NonceCache
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, long> seen = new Dictionary<string, long>();
        private readonly SortedDictionary<long, List<string>> byTime = new SortedDictionary<long, List<string>>();

        /// <summary>
        /// Gets or sets the largest number of nonces kept; the oldest are dropped past it.
        /// </summary>
        public int MaximumCacheSize { get; set; }

        /// <summary>
        /// Drops the nonces older than <paramref name="oldestAllowedMillis"/>, then registers this one.
        /// </summary>
        /// <returns>True when the nonce was already seen from the same host (a replay).</returns>
        public bool ValidateAndFlush(long nonceMillis, string nonce, string hostAddress, long oldestAllowedMillis)
        {
            string key = hostAddress + "|" + nonce;
            lock (sync)
            {
                while (byTime.Count > 0)
                {
                    var oldest = FirstEntry();
                    if (oldest.Key >= oldestAllowedMillis && seen.Count < MaximumCacheSize)
                    {
                        break;
                    }
                    Remove(oldest);
                }

                if (seen.ContainsKey(key))
                {
                    return true;
                }
                seen[key] = nonceMillis;
                List<string> keys;
                if (!byTime.TryGetValue(nonceMillis, out keys))
                {
                    byTime[nonceMillis] = keys = new List<string>();
                }
                keys.Add(key);
                return false;
            }
        }

        private KeyValuePair<long, List<string>> FirstEntry()
        {
            foreach (var entry in byTime)
            {
                return entry;
            }
            return default(KeyValuePair<long, List<string>>);
        }

        private void Remove(KeyValuePair<long, List<string>> entry)
        {
            // Only past-window or overflow entries are removed here, one time slot at a time.
            foreach (var key in entry.Value)
            {
                seen.Remove(key);
            }
            byTime.Remove(entry.Key);
        }
    }
}
