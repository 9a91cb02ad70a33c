using System;
using System.Collections.Concurrent;

namespace TORTEZA.ADExchangeManager
{
    public class ADOperations
    {
        /// <summary>
        /// The OAuth access token of each signed-in user, under the user's id; sign-in fills it.
        /// </summary>
        public static ConcurrentDictionary<string, string> tokenMapping = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }
}
