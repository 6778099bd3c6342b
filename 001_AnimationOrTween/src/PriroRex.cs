/*
 * Looks up localized strings and formats numbers, times and currency for the UI through one static
 * instance. Its constructor sets the thread culture that later number and currency formatting
 * reads. A lookup upper-cases the key and tries the main table first, which LoadLanguage fills
 * from a compressed CSV. It then tries a smaller table that is loaded lazily from Resources, and a
 * key found in neither comes back as given. When the PlayerPrefs debug flag is 1, each output gets
 * a bracketed prefix.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using LumenWorks.Framework.IO.Csv;
using UnityEngine;

using System.IO;
using System.Globalization;



public class PriroRex
{
	private const string defaultLocaleIdentifier = "en-US";
	private const string defaultLanguageCode = "en";
	
	public static readonly PriroRex Instance = new PriroRex();
	
	/// <summary>
	/// Main key-to-text table. It stays null until the language file loads or fails, and each
	/// lookup before then falls back to the preconnect table.
	/// </summary>
	private Dictionary<string, string> dictionary;
	private Dictionary<string, string> preconnectDictionary;

	/// <summary>
	/// Set only after a successful load, so a missing asset makes each later fallback lookup retry
	/// Resources.Load.
	/// </summary>
	private bool preconnectDictionaryLoaded;
	
	public static bool UseLocalizationDebugPrefix
	{
		get
		{
			// GetInt returns 0 for an absent key, so prefixes stay off unless the flag was saved
			// as 1.
			return PlayerPrefs.GetInt(Util.LocalizationDebugKey) == 1;
		}
	}
	
	PriroRex()
	{
		string localeIdentifier = GetCurrentLocaleIdentifier();
		
		// Only ArgumentException falls back to en-US. Any other exception is logged and leaves the
		// thread culture unchanged.
		try
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(localeIdentifier);
		}
		catch (ArgumentException ae)
		{
			Debug.LogError("Setting current culture to " + localeIdentifier + " failed with error: " + ae.Message);
			
			// Fallback to default if failed
			Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(defaultLocaleIdentifier);
		}
		catch (Exception ex)
		{
			Debug.LogError("Setting current culture to " + localeIdentifier + " failed with error: " + ex.GetType().ToString() + " " + ex.Message);
			if (ex.InnerException != null)
			{
				Debug.LogError("Inner Exception: "+ex.InnerException.Message);
			}
		}
	}
	
	private static string GetCurrentLocaleIdentifier()
	{
		SystemLanguage systemLanguage = Application.systemLanguage;
		
		switch(systemLanguage)
		{
			case SystemLanguage.English:
				return defaultLocaleIdentifier;
		}
		
		return defaultLocaleIdentifier;
	}
	
	
	
	private static string GetCurrentSystemLanguageCode()
	{
		SystemLanguage systemLanguage = Application.systemLanguage;

		switch(systemLanguage)
		{
			case SystemLanguage.English:
				return defaultLanguageCode;
		}
		
		return defaultLanguageCode;
	}

	static string NormalizeKey(string key)
	{
		return key.ToUpperInvariant();
	}
	
	/// <summary>
	/// Shows only the largest nonzero unit, using the plural key when that unit exceeds 1. For
	/// example, 1 day 5 hours gives UI_DAY_SINGULAR with 1, and a zero span falls through to
	/// UI_SECOND_SINGULAR with 0.
	/// </summary>
	public static string TimeSpanMaxValue(TimeSpan timeSpan)
	{
		string localizedTimeString = string.Empty;
		
		
		if(timeSpan.Days > 0)
		{
			localizedTimeString = String(timeSpan.Days > 1 ? "UI_DAY_PLURAL" : "UI_DAY_SINGULAR", Number(timeSpan.Days));
		}
		else if (timeSpan.Hours > 0)
		{
			localizedTimeString = String(timeSpan.Hours > 1 ? "UI_HOUR_PLURAL" : "UI_HOUR_SINGULAR", Number(timeSpan.Hours));
		}
		else if (timeSpan.Minutes > 0)
		{
			localizedTimeString = String(timeSpan.Minutes > 1 ? "UI_MINUTE_PLURAL" : "UI_MINUTE_SINGULAR", Number(timeSpan.Minutes));
		}
		else
		{
			localizedTimeString = String(timeSpan.Seconds > 1 ? "UI_SECOND_PLURAL" : "UI_SECOND_SINGULAR", Number(timeSpan.Seconds));
		}
		
		if(UseLocalizationDebugPrefix)
		{
			return "[*]: "+localizedTimeString;
		}
		else
		{
			return localizedTimeString;
		}
	}
	
	/// <summary>
	/// Uses only the Minutes and Seconds components, so 1h 2m 3s gives 2:03. The ## format prints
	/// nothing for zero minutes, so five seconds gives :05.
	/// </summary>
	public static string TimeSpanMinutes(TimeSpan timeSpan)
	{
		if(UseLocalizationDebugPrefix)
		{
			return "[*]: "+string.Format("{0:##}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
		}
		else
		{
			return string.Format("{0:##}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
		}
	}
	
	/// <summary>
	/// For 150 with max 99, the NUMBER_OVERFLOW text is formatted with 99 as its argument.
	/// </summary>
	public static string NumberMax(int number, int max)
	{
		if (number > max)
		{
			return PriroRex.String("NUMBER_OVERFLOW", PriroRex.Number(max));
		}
		else
		{
			return PriroRex.Number(number);
		}
	}
	
	/// <summary>
	/// N0 groups digits by the current culture and drops decimals, so 1234567 becomes 1,234,567
	/// under en-US, while the D format of NumberDecimal gives 1234567.
	/// </summary>
	public static string Number(int number)
	{
		if(UseLocalizationDebugPrefix)
		{
			return "[*]: "+number.ToString("N0");
		}
		else
		{
			return number.ToString("N0");
		}
	}
	
	public static string NumberDecimal(int number)
	{
		if(UseLocalizationDebugPrefix)
		{
			return "[*]: "+number.ToString("D");
		}
		else
		{
			return number.ToString("D");
		}
	}
	
	public static string Number(long number)
	{
		if(UseLocalizationDebugPrefix)
		{
			return "[*]: "+number.ToString("N0");
		}
		else
		{
			return number.ToString("N0");
		}
	}
	
	public static string NumberDecimal(long number)
	{
		if(UseLocalizationDebugPrefix)
		{
			return "[*]: "+number.ToString("D");
		}
		else
		{
			return number.ToString("D");
		}
	}
	
	/// <summary>
	/// N2 keeps two decimals, so 3.14159 rounds to 3.14.
	/// </summary>
	public static string Number(float number)
	{
		if(UseLocalizationDebugPrefix)
		{
			return "[*]: "+number.ToString("N2");
		}
		else
		{
			return number.ToString("N2");
		}
	}
	
	public static string Number(float number, string customFormat)
	{
		if(UseLocalizationDebugPrefix)
		{
			return "[*]: "+number.ToString(customFormat);
		}
		else
		{
			return number.ToString(customFormat);
		}
	}
	
	public static string Currency(int number)
	{
		// The culture set in the constructor picks the currency symbol and layout, so 5 becomes
		// $5.00 under en-US.
		CultureInfo cultureInfo = Thread.CurrentThread.CurrentCulture;
		string currency = number.ToString("c", cultureInfo);
		
		if(UseLocalizationDebugPrefix)
		{
			return "[*]: "+currency;
		}
		else
		{
			return currency;
		}
	}
	
	public static string Currency(float number)
	{
		CultureInfo cultureInfo = Thread.CurrentThread.CurrentCulture;
		string currency = number.ToString("c", cultureInfo);
		
		if(UseLocalizationDebugPrefix)
		{
			return "[*]: "+currency;
		}
		else
		{
			return currency;
		}
	}

	public static string String(string key)
	{
		return Instance.LocalizedString(key);
	}
	
	public static string String(string key, params string[] args)
	{
		string localized = String(key);
		
		try
		{
			return string.Format(localized, args);
		}
		catch(FormatException fe)
		{
			Debug.LogWarning("Failed to localize string with key = "+key+" and localized output = "+localized+" with arguments '"+string.Join(", ",args)+"' (count = "+args.Length+".  FormatException: "+fe.Message);
			return localized;
		}
	}
	
	string LocalizedString(string key)
	{
		if(key == null)
		{
			key = string.Empty;
			Debug.LogWarning("Called LocalizedString with a null key!");
		}
		
		// A miss returns the caller's original key, not the upper-cased copy. Debug tags show the
		// source: [*] is the main table, [*P] the preconnect table, [X] missing after the main
		// table loaded, and [XP] missing before it loaded.
		string keyCopy = NormalizeKey(key);
		string returnValue;
		
		// Check to see if the dictionary has been loaded before accessing it
		if(dictionary == null)
		{
			if(PreconnectLocalizedString(keyCopy, out returnValue))
			{
				return UseLocalizationDebugPrefix ? "[*P]: "+returnValue : returnValue;
			}

			return UseLocalizationDebugPrefix ? "[XP]: "+key : key;
		}
		
		if(!dictionary.TryGetValue(keyCopy, out returnValue))
		{
			if(PreconnectLocalizedString(keyCopy, out returnValue))
			{
				return UseLocalizationDebugPrefix ? "[*P]: "+returnValue : returnValue;
			}

			return UseLocalizationDebugPrefix ? "[X]: "+key : key;
		}
		else
		{
			return UseLocalizationDebugPrefix ? "[*]: "+returnValue : returnValue;
		}
	}
	
	private bool PreconnectLocalizedString(string normalizedKey, out string outString)
	{
		outString = string.Empty;
		
		if(!preconnectDictionaryLoaded)
		{
			LoadPreconnectDictionary(GetCurrentSystemLanguageCode());
		}
		
		string foundString;
		if(preconnectDictionary != null && preconnectDictionary.TryGetValue(normalizedKey, out foundString))
		{
			outString = foundString;
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Uses culture-sensitive ToUpper, unlike the invariant upper-casing used for lookups, and
	/// turns spaces into underscores, so Play Game becomes PLAY_GAME.
	/// </summary>
	public static string GetCleanLocalizationKey(string inputKey, bool useUpperCase = true)
	{
		if(useUpperCase)
		{
			inputKey = inputKey.ToUpper();
		}
		inputKey = inputKey.Replace(' ', '_');
		
		return inputKey;
	}

	void LoadPreconnectDictionary(string languageCode)
	{
		PreconnectDictionary preconnectDictionaryAsset = Resources.Load("PreconnectDictionary_"+languageCode, typeof(PreconnectDictionary)) as PreconnectDictionary;

		if(preconnectDictionaryAsset == null)
		{
			Debug.LogWarning("FAILED to load PreconnectDictionary!");
			return;
		}

		// Create a new dictionary.
		if(preconnectDictionary == null)
		{
			preconnectDictionary = new Dictionary<string, string>();
		}
		
		// Flush the old dictionary's entries.
		preconnectDictionary.Clear();
		
		// Give the new dictionary entries from the new file.
		foreach (LocalizationEntry entry in preconnectDictionaryAsset.dictionary)
		{
			string keyCopy = NormalizeKey(entry.key);
			// Add throws if two entries match after upper-casing, which ends the load before the
			// loaded flag is set.
			preconnectDictionary.Add(keyCopy, entry.value);
		}

		preconnectDictionaryLoaded = true;
	}
	
	public IEnumerator LoadLanguage()
	{
		string languageCode = GetCurrentSystemLanguageCode();
		ZipLoader langLoader = new ZipLoader();
		
		langLoader.OnLoad += OnLanguageLoaderLoad;
		langLoader.OnError += OnLanguageLoaderError;

		// Results arrive through the OnLoad or OnError handlers, and both leave dictionary
		// non-null, which ends the wait loop below.
		langLoader.Load("Localization/"+languageCode+".bzip2", null);

		while(dictionary  == null)
		{
			yield return null;
		}
		
	}

	private void OnLanguageLoaderLoad(string csvData)
	{
		LoadLanguageFromCSV(csvData, ref dictionary);
	}
	
	private void OnLanguageLoaderError(string error)
	{
		Debug.LogError("Error loading language file: "+error);

		// Initialize the dictionary for localized strings to blank so any code that tries to read from
		// the dictionary will still work.
		dictionary = new Dictionary<string, string>();
	}

	
	static void LoadLanguageFromCSV(string csvData, ref Dictionary<string, string> outDictionary)
	{
		//Initialize the dictionary for localized strings (key-value data).
		outDictionary = new Dictionary<string, string>();

		// Because outDictionary is the dictionary field passed by ref, the field becomes non-null
		// as soon as parsing starts. The false argument makes the first row count as data, not
		// headers.
		using (CsvReader csv = new CsvReader(new StringReader(csvData), false))
		{
			// A row with only a key gets a null value instead of throwing; such rows are skipped
			// so the key itself is returned.
			csv.MissingFieldAction = MissingFieldAction.ReplaceByNull;

			while (csv.ReadNextRecord())
			{
				string key;
				try
				{
					key = csv[0];
				}
				catch (MalformedCsvException e)
				{
					Debug.LogWarning("malformed CSV Exception on a key: "+e.Message);
					// A malformed row is skipped and reading goes on with the next record.
					continue;
				}

				string keyCopy = NormalizeKey(key);

				string value;
				try
				{
					value = csv[1];
				}
				catch (MalformedCsvException e)
				{
					Debug.LogWarning("malformed CSV Exception on value for key "+key+": "+e.Message);
					continue;
				}
				
				if(value == null)
				{
					continue;
				}
				
				// For duplicate keys the first row wins, and later ones are only logged.
				if(outDictionary.ContainsKey(keyCopy))
				{
					Debug.LogError("string table contains duplicate entries for key "+key);
				}
				else
				{
					outDictionary.Add(keyCopy, value);
				}

			}
		}
	}
}
