/*
 * Token and player-key helpers built on keychain-style store, get and delete calls, all grouped
 * under the service name "tokens". Player keys use the fixed key "KEY", player tokens use the
 * caller's key as given, and session tokens add the prefix "s_", so a session token and a player
 * token with the same name sit under different keys.
 */
using UnityEngine;
using UnityExtensions;

public sealed class UtilityBinding 
{
        /// <summary>
        /// Callers receive null for both the bundle version and the UUID.
        /// </summary>
        public static string getBundleVersion()
        {
            return null;
        }

        public static string getUUID()
        {
            return null;
        }

        public static void storeInKeychain(string service, string key, string secret)
        {
                // Null or empty secrets are ignored, so nothing is passed to Encrypt.
                if (string.IsNullOrEmpty(secret))
                {
                        return;
                }

                secret = secret.Encrypt();
        }

        public static string getFromKeychain(string service, string key)
        {
                string value = string.Empty;
                if (string.IsNullOrEmpty(value))
                {
                        return string.Empty;
                }

                return value.Decrypt();
        }

        public static void deleteFromKeychain(string service, string key)
        {
        }

        private static string ServiceName
        {
            get
            {
                return "tokens";
            }
        }

        public static void storePlayerKey(string playerKey)
        {
            storeInKeychain(ServiceName, "KEY", playerKey);
        }

        public static string getPlayerKey()
        {
            return getFromKeychain(ServiceName, "KEY");
        }

        public static void deletePlayerKey()
        {
            deleteFromKeychain(ServiceName, "KEY");
        }

        public static void storePlayerToken(string key, string token)
        {
            storeInKeychain(ServiceName, key, token);
        }

        public static string getPlayerToken(string key)
        {
            return getFromKeychain(ServiceName, key);
        }

        public static void storeSessionToken(string key, string token)
        {
            // Key "abc" becomes "s_abc"; getSessionToken adds the same prefix, so reads match
            // writes.
            key = "s_" + key;
            storeInKeychain(ServiceName, key, token);
        }

        public static string getSessionToken(string key)
        {
            key = "s_" + key;
            return getFromKeychain(ServiceName, key);
        }
}
