/*
 * Keeps at most one runtime license per component type in a static dictionary shared by the whole
 * process. SetLicense stores or replaces the entry, while InvalidateEntry only marks it. The next
 * GetLicense for a marked type removes the entry and reports a miss with null.
 */
using System;
using System.Collections.Generic;

namespace EasyLicense
{
    /// <summary>
    /// Cache keyed by component type. It takes no locks, so callers must serialize access
    /// across threads.
    /// </summary>
    internal static class LicenseCache
    {
        class LicenseCacheEntry
        {
            public RuntimeLicense ValidLicense;
            public DateTime Added = DateTime.Now;
            public DateTime LastAccess = DateTime.Now;
            public bool IsValid = true;
        }

        private static Dictionary<Type, LicenseCacheEntry> s_Cache = 
            new Dictionary<Type,LicenseCacheEntry>();

        public static RuntimeLicense GetLicense(Type type)
        {
            if (s_Cache.ContainsKey(type))
            {
                if (s_Cache[type].IsValid)
                {
                    s_Cache[type].LastAccess = DateTime.Now;
                    // A stored null license also comes back as null, so it looks the same as a
                    // miss to the caller.
                    return s_Cache[type].ValidLicense;
                }
                else
                    s_Cache.Remove(type);
            }
            return null;
        }

        public static void SetLicense(Type type, RuntimeLicense data)
        {
            LicenseCacheEntry cache = new LicenseCacheEntry();

            cache.ValidLicense = data;

            s_Cache[type] = cache;
        }

        public static void InvalidateEntry(Type type)
        {
            if (s_Cache.ContainsKey(type))
                s_Cache[type].IsValid = false;
        }
    }
}
