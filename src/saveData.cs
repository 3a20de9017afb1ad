/*
 * Keeps the player's persistent state (scores, star count, ad, audio and analytics flags) in one
 * static saveData instance. It stores that instance in PlayerPrefs as base64 BinaryFormatter text,
 * next to an MD5 hex digest of the text mixed with pk and the device's identifier and model.
 * setup() must run before anything else: it creates the instance, loads and checks the stored
 * copy, wipes PlayerPrefs and writes it back. Setters raise shouldSave; some call save() at once,
 * others leave the write to a later save() call. Star changes also refresh starHashInt, which
 * checkStarsIntegrity compares against the current count.
 */
using UnityEngine;
using System.IO;
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Best score of one calendar day with the local date it was set on; the all-zero default never
/// matches a real date, so the first update always starts a new day.
/// </summary>
[Serializable]
public struct todaysScore
{
    public int score;
    public int day;
	public int month;
	public int year;
    public todaysScore(int _s, int _d, int _m, int _y)
    {
        score = _s;
        day = _d;
		month = _m;
		year = _y;
    }
}


[Serializable]
public class saveData
{
    /// <summary>
    /// Shared instance used by most static methods here; it stays null until setup() runs.
    /// </summary>
    public static saveData data;
    public int bestScore;
    public int lastScore;
    public int starCount;

    /// <summary>
    /// Value from newStarHash for the current count; zero counts as never set and makes
    /// checkStarsIntegrity pass.
    /// </summary>
    public int starHashInt;

    public string starHash;

    public bool initAnalytics = false;
    public string clientID;
    public bool noAds_bought = false;
    public bool noAds = false;
    public todaysScore bestScoreToday = new todaysScore(0,0,0,0);
    public bool musicEnabled = true;
    public bool soundEnabled = true;
    public bool GAEnabled = true;

    public static void setLastScore(int score)
    {
        data.lastScore = score;
        shouldSave = true;
    }
    /// <summary>
    /// On a new local date the record is replaced whatever the score. On the same day only a higher
    /// score replaces it, and todayBestIsNew is raised only while the camera is above menu.minCamY.
    /// Neither branch calls save().
    /// </summary>
    public static void updateTodaysScore(int score)
    {
        int day = System.DateTime.Now.Day;
		int month = System.DateTime.Now.Month;
		int year = System.DateTime.Now.Year;

		if(data.bestScoreToday.year != year || data.bestScoreToday.month != month || data.bestScoreToday.day != day)
        {
            //It's a different day
            data.bestScoreToday = new todaysScore(score, day, month, year);
            shouldSave = true;
        }else if(score > data.bestScoreToday.score)
        {
            if(game.cam.transform.position.y > menu.minCamY)
            {
                scoreMenu.todayBestIsNew = true;
            }
            data.bestScoreToday.score = score;
            shouldSave = true;
        }
    }
    public static bool adsAreDisabled()
    {
        if (data.noAds)
        {
            return true;
        }
        return false;
    }
    public static void disableAds()
    {
        data.noAds_bought = true;
        data.noAds = true;
        shouldSave = true;
        save();
    }
    /// <summary>
    /// Turning ads off only sticks after disableAds has recorded a purchase; without noAds_bought
    /// the flag is forced back to false.
    /// </summary>
    public static void setAds(bool val)
    {
        if (data.noAds_bought)
        {
            data.noAds = val;
        }
        else
        {
            data.noAds = false; //They should NEVER be able to set this
        }
        shouldSave = true;
        save();
    }
    public static void setMusic(bool val)
    {
        data.musicEnabled = val;
        shouldSave = true;
        save();
    }
    public static void setSound(bool val)
    {
        data.soundEnabled = val;
        shouldSave = true;
        save();
    }
    public static void setGA(bool val)
    {
        data.GAEnabled = val;
        shouldSave = true;
        save();
    }
    public static void initBBAnalytics()
    {
        data.initAnalytics = true;
        shouldSave = true;
        save();
    }

    /// <summary>
    /// Recomputes newStarHash from the current starCount and compares it with the stored
    /// starHashInt. On a mismatch the count is already reset to zero before false is returned.
    /// </summary>
    public static bool checkStarsIntegrity(int val) //Pass the star value and return true if the amount is valid
    {
        if(data.starHashInt == 0)
        {
            return true; //Allow it the first land
        }
        if(data.starHashInt == newStarHash())
        {
            return true;
        }
        removeAllStars();
        return false; //DON'T DO ANYTHING IF THIS RETURNS FALSE!!! THIS ONLY RETURNS FALSE IF A USER IS HACKING INTO SAVE FILE!!
    }
    private static string pk = "SAVE_DATA_SALT_PLACEHOLDER";
    private static MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
    private static UTF8Encoding ue = new UTF8Encoding();
    private static StringBuilder sb = new StringBuilder();
    private static byte[] bytes;
    private static byte[] hashBytes;
    public static StringBuilder sb1 = new StringBuilder();
    /// <summary>
    /// Appends to sb1 without clearing it; newStarHash clears sb1 and adds the count first.
    /// </summary>
    public static void genHash()
    {
        sb1.Append(pk);
        sb1.Append(SystemInfo.deviceUniqueIdentifier);
        sb1.Append(SystemInfo.deviceModel);
    }
    /// <summary>
    /// Each digest byte becomes two lowercase hex digits, e.g. 10 becomes "a" and then "0a" after
    /// PadLeft, giving 32 characters.
    /// </summary>
    public static string getHash()
    {
        bytes = ue.GetBytes(data + pk + SystemInfo.deviceUniqueIdentifier + SystemInfo.deviceModel);
        hashBytes = md5.ComputeHash(bytes);
        sb.Length = 0;
        for (int i = 0; i < hashBytes.Length; i++)
        {
            sb.Append(Convert.ToString(hashBytes[i], 16).PadLeft(2, '0'));
        }
        return sb.ToString();
    }
    /// <summary>
    /// Hashes the text count + pk + device identifier + device model, so the value changes with
    /// either the count or the device.
    /// </summary>
    public static int newStarHash()
    {
        sb1.Length = 0;
        sb1.Append(data.starCount);
        genHash();
        return sb1.ToString().GetHashCode();
    }
    public static void changeStarCount()
    {
        data.starHashInt = newStarHash();
        shouldSave = true;
    }
    /// <summary>
    /// Rehashing after zeroing keeps later integrity checks passing for the new count.
    /// </summary>
    public static void removeAllStars()
    {
        data.starCount = 0;
        shouldSave = true;
        data.starHashInt = newStarHash();
        stars.setStarText();
    }
    /// <summary>
    /// A negative cost resets the balance to zero instead of adding stars.
    /// </summary>
    public static void spendStars(int num)
    {
        if(num >= 0)
        {
            data.starCount -= num;
            changeStarCount();
        }else
        {
            removeAllStars();
        }
        
    }
    /// <summary>
    /// The limit is one more than the larger of stars.maxStars and ads.incentivisedStarValue: with
    /// maxStars 150 and a smaller incentive, 151 is credited and 152 wipes the balance. Because ||
    /// stops at the first true operand, the integrity check runs only when the size test passes.
    /// </summary>
    public static void grabStar(int c)
    {
        if(c > Mathf.Max(stars.maxStars, ads.incentivisedStarValue)+1 /*You can only grab stars up to 150, or the incentivised amount whichever is bigger*/ || !checkStarsIntegrity(c))
        {
            removeAllStars();
        }else
        {
            data.starCount += c;
            changeStarCount();
        }
    }
    public static int getStars()
    {
        return data.starCount;
    }
    /// <summary>
    /// Stores any differing value, higher or lower, and marks it dirty only when it changes.
    /// </summary>
    public static void setBestScore(int s)
    {
        if (data.bestScore != s)
        {
            data.bestScore = s;
            shouldSave = true;
        }
    }
    public static int getBestScore()
    {
        return data.bestScore;
    }

    //Save functions
    public static void setup()
    {
        // A fresh instance gives load() something to reset when nothing valid is stored. load()
        // must read before DeleteAll removes every key, and the forced save() writes key and data
        // back.
        data = new saveData();
        load();
        PlayerPrefs.DeleteAll();
        shouldSave = true;
        save();
    }
    /// <summary>
    /// save() returns at once while this is false and clears it after writing.
    /// </summary>
    public static bool shouldSave = false;
    public static void save()
    {
        if (!shouldSave)
            return;
        MemoryStream memoryStream = new MemoryStream();
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        binaryFormatter.Serialize(memoryStream, data);
        string str = Convert.ToBase64String(memoryStream.GetBuffer());
        // Mixing in the device identifier and model ties the digest to this device, so data copied
        // from another device fails load()'s comparison.
        bytes = ue.GetBytes(str + pk + SystemInfo.deviceUniqueIdentifier + SystemInfo.deviceModel);
        hashBytes = md5.ComputeHash(bytes);
        sb.Length = 0;
        for (int i = 0; i < hashBytes.Length; i++)
        {
            sb.Append(Convert.ToString(hashBytes[i], 16).PadLeft(2, '0'));
        }
        PlayerPrefs.SetString("key", sb.ToString());
        PlayerPrefs.SetString("data", str);
        shouldSave = false;
    }

    /// <summary>
    /// Recomputes the digest of the stored text the way save() does and deserializes only on an
    /// exact match. On a mismatch both keys are deleted. On a mismatch, or when either key is
    /// missing, the defaults from setup() stay and the stars are reset with a matching starHashInt.
    /// </summary>
    public static void load()
    {
        if (PlayerPrefs.HasKey("key") && PlayerPrefs.HasKey("data"))
        {
            string s1 = PlayerPrefs.GetString("key");
            String strData = PlayerPrefs.GetString("data");
            bytes = ue.GetBytes(strData + pk + SystemInfo.deviceUniqueIdentifier + SystemInfo.deviceModel);
            hashBytes = md5.ComputeHash(bytes);
            sb.Length = 0;
            for (int i = 0; i < hashBytes.Length; i++)
            {
                sb.Append(Convert.ToString(hashBytes[i], 16).PadLeft(2, '0'));
            }
            if (s1 == sb.ToString())
            {
                MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(strData));
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Binder = new saveDataBinder();
                data = (saveData)binaryFormatter.Deserialize(memoryStream);
            }
            else
            {
                Debug.Log("Save data corrupted!");
                PlayerPrefs.DeleteKey("key");
                PlayerPrefs.DeleteKey("data");
                removeAllStars();
                data.starHashInt = newStarHash();
            }
        }
        else
        {
            removeAllStars();
            data.starHashInt = newStarHash();
        }
    }

    /// <summary>
    /// Matches on the full type name alone, ignoring the assembly; any type other than saveData or
    /// todaysScore throws SerializationException out of load().
    /// </summary>
    private sealed class saveDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(saveData).FullName)
                return typeof(saveData);
            if (typeName == typeof(todaysScore).FullName)
                return typeof(todaysScore);
            throw new SerializationException("Unexpected type in save data: " + typeName);
        }
    }
}
