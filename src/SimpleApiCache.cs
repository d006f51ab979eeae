/*
 * Caches API responses per API name, choosing a CacheRule for each name to decide whether a stored
 * Model may be returned again for the same request hash. Callers get a result with GetCacheObject,
 * and when it returns null they fetch fresh data and store it with SetCache. The cache is kept
 * either through Model.save/restore or in an in-memory dictionary, depending on the rule's
 * cacheType. A shared 64-bit Flags mask marks rules as dirty: expiry sets a rule's bits and
 * SetCache clears them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SimpleApiCache
{
    /// <summary>
    /// Lazily creates the one shared instance on first access, so every caller shares the same
    /// Flags, rules and memory cache.
    /// </summary>
    public static SimpleApiCache Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SimpleApiCache();
            }
            return _instance;
        }
    }
    /// <summary>
    /// Keeps the caller's dictionary itself rather than a copy, so later AddRule or EnableRule
    /// calls change that dictionary.
    /// </summary>
    public void Initialize(System.Collections.Generic.Dictionary<string, CacheRule> policies)
    {
        _cachePolicy = policies;
    }

    /// <summary>
    /// True when any bit of the given mask is still set in Flags; because Flags starts with all
    /// bits set, every rule counts as dirty until SetCache clears it.
    /// </summary>
    public bool IsDirty(ulong flag)
    {
        return ((Flags & flag) != 0UL);
    }

    public void ClearFlag(ulong flag)
    {
        Flags &= ~flag;
    }

    public void DirtyFlag(ulong flag)
    {
        Flags |= flag;
    }

    /// <summary>
    /// Creates an empty rule table on demand, so AddRule works even if Initialize was never called.
    /// </summary>
    Dictionary<string, CacheRule> Policies
    {
        get
        {
            if (_cachePolicy == null) _cachePolicy = new Dictionary<string, CacheRule>();
            return _cachePolicy;
        }
    }

    public void AddRule(string api, CacheRule rule)
    {
        Policies[api] = rule;
    }

    public void RemoveRule(string api)
    {
        Policies.Remove(api);
    }

    public void EnableRule(string api)
    {
        if (Policies.ContainsKey(api))
        {
            // Sets the active bit inside the rule's own flag, which GetCacheObject and SetCache
            // both require before they do anything.
            Policies[api].flag |= FLAG_ACTIVE;
        }
    }

    public void DisableRule(string api)
    {
        if (Policies.ContainsKey(api))
        {
            Policies[api].flag &= ~FLAG_ACTIVE;
        }
    }

    public void EnableAllRules()
    {
        if (_cachePolicy == null) return;

        foreach (var kvp in _cachePolicy)
        {
            EnableRule(kvp.Key);
        }
    }

    public void DisableAllRules()
    {
        if (_cachePolicy == null) return;

        foreach (var kvp in _cachePolicy)
        {
            DisableRule(kvp.Key);
        }
    }

    /// <summary>
    /// Returns null on every miss: no rule table, unknown api, inactive or dirty rule, a rule value
    /// of zero, or a hashCode that differs from the one recorded by the last SetCache.
    /// </summary>
    public T GetCacheObject<T>(string api, int hashCode) where T : class
    {
        T cache = null;
        if (_cachePolicy != null)
        {
            CacheRule rule;
            if (_cachePolicy.TryGetValue(api, out rule))
            {
                if ((rule.flag & SimpleApiCache.FLAG_ACTIVE) <= 0)
                {
                    return cache;
                }

                if (IsDirty(rule.flag))
                {
                    return cache;
                }

                if (rule.rule > 0 && rule.hashCode == hashCode)
                {
                    bool isExpired = false;
                    // With manual refresh the stored object is served with no expiry check until
                    // the rule is dirtied by some other route.
                    if ((rule.rule & CacheRule.REFRESH_MANUAL) > 0)
                    {
                        cache = _GetCacheObject<T>(api, hashCode, rule);
                        if (cache != null && DevelopmentSettings.IsDebug)
                        {
                            Debug.Log(" <<== Got cache object " + typeof(T).Name + ": " + cache.ToString());
                        }
                    }
                    else
                    {
                        if (rule.val > 0)
                        {
                            if ((rule.rule & CacheRule.REFRESH_SOMETIME) > 0)
                            {
                                var epoch = Utility.ConvertToUnixTimestamp(DateTime.Now);
                                // Expires once more than val units have passed since the last
                                // SetCache, as measured by Utility.ConvertToUnixTimestamp.
                                if (epoch - rule.lastRequest > rule.val)
                                {
                                    isExpired = true;
                                }
                            }

                            if ((rule.rule & CacheRule.REFRESH_AFTER_REQUEST) > 0)
                            {
                                // Counts hits: with val 3 and SetCache resetting nRequest to 0,
                                // three calls raise it to 3 and return the cache, and the fourth
                                // finds 3 not below 3 and expires.
                                if (rule.nRequest < rule.val)
                                {
                                    ++rule.nRequest;
                                }
                                else
                                {
                                    isExpired = true;
                                }
                            }
                            if (isExpired == false)
                            {
                                cache = _GetCacheObject<T>(api, hashCode, rule);
                                if (cache != null && DevelopmentSettings.IsDebug)
                                {
                                    Debug.Log(" <<== Got cache object " + typeof(T).Name + ": " + cache.ToString());
                                }
                            }
                            else
                            {
                                if (DevelopmentSettings.IsDebug)
                                {
                                    Debug.Log(" <<== Cache object " + typeof(T).Name + ": expired");
                                }
                                // Sets the rule's whole flag value in Flags, its active bit
                                // included, so later calls return null until SetCache clears those
                                // bits.
                                DirtyFlag(rule.flag);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            if (DevelopmentSettings.IsDebug)
                Debug.LogWarning("Cache rules does not exit...");
        }
        return cache;
    }

    T _GetCacheObject<T>(string api, int hashCode, CacheRule rule) where T : class
    {
        T cache = null;
        if (rule.cacheType == 0)
        {
            // The key joins the api and hashCode as text, so "user" with 42 becomes "user42".
            cache = Model.restore<T>(api + hashCode);
        }
        else
        {
            Model m;
            if (cacheObjecs.TryGetValue(api + hashCode, out m))
            {
                // The as cast yields null when the stored Model is not a T, which the caller
                // treats as a miss.
                cache = m as T;
            }
        }
        return cache;
    }

    public void SetCache(string api, int hashCode, Model data)
    {
        CacheRule rule = null;
        // Stores nothing unless a rule exists, is active and has a nonzero rule value, and data is
        // not null.
        if (_cachePolicy != null && data != null && _cachePolicy.TryGetValue(api, out rule) &&
            ((rule.flag & FLAG_ACTIVE) > 0UL) && rule != null && rule.rule != 0)
        {
            if (rule.cacheType == 0)
                data.save(api + hashCode);
            else
                cacheObjecs[api + hashCode] = data;

            // Clearing the rule's bits and resetting the counters starts a new expiry period for
            // this hashCode.
            ClearFlag(rule.flag);

            rule.nRequest = 0;
            rule.lastRequest = Utility.ConvertToUnixTimestamp(DateTime.Now);
            rule.hashCode = hashCode;

            if (DevelopmentSettings.IsDebug)
            {
                Debug.Log(" ==>> Cache object : " + data.ToString());
            }
        }
    }

    public void ClearMemCache()
    {
        // Empties only the in-memory store, so entries saved with Model.save for cacheType 0
        // remain.
        this.cacheObjecs.Clear();
    }

    /// <summary>
    /// All bits start set, so every rule begins as dirty.
    /// </summary>
    ulong Flags = 0xFFFFFFFFFFFFFFFF;

    public const ulong FLAG_ACTIVE = 0x40000000;
    public const ulong CAFE = 64;
    public const ulong HOME_MENU = 0x10000;
    public const ulong ANNOUNCEMENT = 0x100000;
    public const ulong TUTORIAL_STATUS = 0x200000;

    Dictionary<string, Model> cacheObjecs = new Dictionary<string, Model>();
    static SimpleApiCache _instance;
    Dictionary<string, CacheRule> _cachePolicy;
}
