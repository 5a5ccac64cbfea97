/*
 * Keeps the cross-promotion settings in player prefs behind one lazily made instance. The string
 * properties and TimeCrossPromotion go through Get and Set, and CallerMemberName fills their key
 * with the calling property's name, so renaming such a property changes where its value is stored.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

// The game's settings, each kept in player prefs under its property's name.
public class SingletonPlayerPref
{
    static SingletonPlayerPref instance;
    public static SingletonPlayerPref Instance { get { return instance ?? (instance = new SingletonPlayerPref()); } }

    // Player prefs hold no long, so the ticks are kept as text; 0 when unset.
    public long TimeCrossPromotion { get { return long.Parse(Get("0")); } set { Set(value.ToString()); } }
    public float CheckTimeCrossPromotion
    {
        // Keyed by a literal that has to be kept equal to the property name by hand.
        get { return PlayerPrefs.GetFloat("CheckTimeCrossPromotion"); }
        set { PlayerPrefs.SetFloat("CheckTimeCrossPromotion", value); }
    }

    public string UrlIconTopCrossPromotion { get { return Get(); } set { Set(value); } }
    public string UrlIconMidCrossPromotion { get { return Get(); } set { Set(value); } }
    public string UrlIconBotCrossPromotion { get { return Get(); } set { Set(value); } }
    public string NameIconTopCrossPromotion { get { return Get(); } set { Set(value); } }
    public string NameIconMidCrossPromotion { get { return Get(); } set { Set(value); } }
    public string NameIconBotCrossPromotion { get { return Get(); } set { Set(value); } }

    static string Get(string defaultValue = "", [CallerMemberName] string key = null) { return PlayerPrefs.GetString(key, defaultValue); }
    static void Set(string value, [CallerMemberName] string key = null) { PlayerPrefs.SetString(key, value); }
}
