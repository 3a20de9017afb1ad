/*
 * Two analytics paths. BBanalytics queues game events and sends at most one random event per
 * sampleRate window through Analytics.gua, and only while the saved setting and the init flag
 * allow it. GoogleAnalytics is a singleton MonoBehaviour that survives scene loads and posts
 * Measurement Protocol hits to the collect endpoint. Its static methods forward to the instance
 * only when one exists, so calls made before Awake are dropped. Every hit repeats the identity
 * fields captured in Start and adds fields for its own type.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One queued event in the argument order that sendHit takes.
/// </summary>
public struct BBanalytic {
	public string cat;
	public string action;
	public string label;
	public int value;
	public BBanalytic(string _cat, string _action, string _label, int _value) {
		cat = _cat;
		action = _action;
		label = _label;
		value = _value;
	}
}

public class BBanalytics {
	public static List<BBanalytic> queuedHits = new List<BBanalytic>();

	public static bool analyticsInitialized = false;
	/// <summary>
	/// Minimum number of seconds, measured with Time.time, between sends from processQueue.
	/// </summary>
	public static int sampleRate = 240;
	public static int version = 0;

#region FailSafe
	public static float lastTime;
	public static float timeChecker = -1f;
	public static string lastAction;
	public static string lastCategory;
	public static int hitCount;

	public static bool coolDown = false;
	public static float coolDownTime = 0f;
	public static int coolDownCount = 0;
	public static bool tooManyCooldowns = false;
#endregion

	public static float lastHitTime = 0f;

	public static void processQueue() {
		// Send one random queued event per sample rate window
		if (queuedHits.Count > 0 && Time.time - lastHitTime > sampleRate) {
			// Example: with three events queued and 250 s since the last send, one index in 0..2
			// is sent and the other two are discarded.
			int inx = UnityEngine.Random.Range(0, queuedHits.Count);
			sendHit(queuedHits[inx].cat, queuedHits[inx].action, queuedHits[inx].label, queuedHits[inx].value);
			queuedHits.Clear();
			lastHitTime = Time.time;
		}
	}

	public static void sendHit(string category, string action, string label, int value) {
		// If either condition fails, the hit is dropped without being sent.
		if (saveData.data.GAEnabled && analyticsInitialized) {
			Analytics.gua.sendEventHit(category, action, label, value);
		}
	}
}

/// <summary>
/// The component on __analytics that joins BBanalytics and the remote version check to the
/// GoogleAnalytics beside it; appVersion is set in the scene.
/// </summary>
public class Analytics : MonoBehaviour
{
	public static Analytics Instance;
	public static GoogleAnalytics gua;
	
	public string appVersion;
	
	public void setup()
	{
		Instance = this;
		gua = GetComponent<GoogleAnalytics>();
		BBanalytics.analyticsInitialized = true;
	}
}

public class GoogleAnalytics : MonoBehaviour
{
	public static GoogleAnalytics instance;
	
	// General
	public string propertyID;
	public string bundleID;
	public string appName;
	public string appVersion;
	public bool AutoLogDeviceInfo=true;
	
	// Internal vars
	private string screenRes;
	private string clientID;
	private string lang;
	private string url;
	private string agent;
	private Hashtable headers;
	
	void Awake()
	{
		// The first instance is kept; any later one destroys its whole GameObject at once.
		if(instance)
			DestroyImmediate(gameObject);
		else
		{
			DontDestroyOnLoad(gameObject);
			instance=this;
		}
	}
	
	void Start()
	{
		url="http://www.google-analytics.com/collect";
		// For example "1080x1920".
		screenRes=Screen.width+"x"+Screen.height;
		clientID=SystemInfo.deviceUniqueIdentifier;
		lang = Application.systemLanguage.ToString();
		agent=String.Empty;
		string OS = SystemInfo.operatingSystem;
		string OSCleaned = OS.Replace(".", "_").ToLower();
		// Keeps the text from the first digit on, so "Some OS 10.2" gives "10.2"; this expects the
		// string to contain a digit.
		OS = OS.Substring(OS.IndexOfAny(new char[]{'1','2','3','4','5','6','7','8','9','0'}));
		
		// Start the session
		doStartSession();
		
		// Log a few things

		if(AutoLogDeviceInfo)
		{
			// Each stat is sent as an event: the stat name as action, "Stats" as category, and the
			// value as label.
			doLogEvent("DeviceType", "Stats", SystemInfo.deviceType.ToString());
			
			doLogEvent("DeviceModel", "Stats", SystemInfo.deviceModel);
			
			// Cuts at the last space, so "Some OS 10.2" gives "Some OS".
			doLogEvent("OS", "Stats", SystemInfo.operatingSystem.Substring(0,SystemInfo.operatingSystem.LastIndexOf(' ')));
			
			doLogEvent("OSVersion", "Stats", OS);
			
			doLogEvent("Memory", "Stats", SystemInfo.systemMemorySize.ToString());
			
			doLogEvent("CPU", "Stats", SystemInfo.processorType);
			doLogEvent("CPUCores", "Stats", SystemInfo.processorCount.ToString());
			
			doLogEvent("GPU", "Stats", SystemInfo.graphicsDeviceName);
			doLogEvent("GPUMemory", "Stats", SystemInfo.graphicsMemorySize.ToString());
		}
		
		// The User-Agent header comes from agent, which Start sets to an empty string; agent is
		// also appended empty to every body.
		headers=new Hashtable();
		headers.Add("User-Agent",agent);
	}
	
	void OnApplicationPause(bool paused)
	{
		// Pausing sends SessionEnd and resuming sends a new SessionStart.
		if(paused)
			doEndSession();
		else
			doStartSession();
	}
	
	void OnApplicationQuit()
	{
		doEndSession();
	}
	
	public static void StartSession()
	{
		if(instance)
			instance.doStartSession();
	}
	void doStartSession()
	{
		// In the protocol, sc opens or closes the session and qt=2500 reports the hit as queued
		// 2.5 seconds; the random z, below 10,000,000, makes each body different.
		string body="v=1" +
			"&ul="+lang +
				"&t=event"+
				"&sr="+screenRes+
				"&an="+ WWW.EscapeURL(appName)+
				"&tid=" + propertyID+
				"&aid="+bundleID+
				"&cid="+WWW.EscapeURL(clientID)+
				"&av="+appVersion+
				"&ec=Session"+
				"&ea=SessionStart"+
				"&sc=start"+
				"&qt=2500"+ 
				agent +
				"&z="+(int)(UnityEngine.Random.value*10000000); // Avoid Caching
		// The request is started and not waited on; its response is never read.
		new WWW(url, System.Text.Encoding.UTF8.GetBytes(body), headers);
	}
	
	public static void EndSession()
	{
		if(instance)
			instance.doEndSession();
	}
	void doEndSession()
	{
		string body="v=1" +
			"&ul="+lang +
				"&t=event"+
				"&sr="+screenRes+
				"&an="+ WWW.EscapeURL(appName)+
				"&tid=" + propertyID+
				"&aid="+bundleID+
				"&cid="+WWW.EscapeURL(clientID)+
				"&av="+appVersion+
				"&ec=Session"+
				"&ea=SessionEnd"+
				"&sc=end"+
				"&qt=2500"+ 
				agent +
				"&z="+(int)(UnityEngine.Random.value*10000000); // Avoid Caching
		new WWW(url, System.Text.Encoding.UTF8.GetBytes(body), headers);
	}
	
	public static void LogScreen(string title)
	{
		if(instance)
			instance.doLogScreen(title);
	}
	void doLogScreen(string title)
	{
		title=WWW.EscapeURL(title);
		string body="v=1" +
			"&ul="+lang +
				"&t=screenview"+
				"&sr="+screenRes+
				"&an="+ WWW.EscapeURL(appName)+
				"&tid=" + propertyID+
				"&aid="+bundleID+
				"&cid="+WWW.EscapeURL(clientID)+
				"&av="+appVersion+
				"&cd="+title+
				"&qt=2500"+
				agent +
				"&z="+(int)(UnityEngine.Random.value*10000000); // Avoid Caching
		new WWW(url, System.Text.Encoding.UTF8.GetBytes(body), headers);
	}
	
	public static void LogEvent(string action, string category="", string label="")
	{
		if(instance)
			instance.doLogEvent(action, category, label);
	}
	void doLogEvent(string action, string category, string label, string value="")
	{
	
		action=WWW.EscapeURL(action);
		// An empty category or label leaves its field out entirely, so LogEvent("Jump") sends only
		// &ea=Jump.
		if(category.Length>0)
			category= "&ec=" + WWW.EscapeURL(category);
		if(label.Length>0)
			label= "&el=" + WWW.EscapeURL(label);
		if(value.Length>0)
			value= "&ev=" + value;
		
		string body="v=1"+
			"&ul="+lang +
				"&t=event"+
				"&sr="+screenRes+
				"&an="+ WWW.EscapeURL(appName)+
				"&tid=" + propertyID+
				"&aid="+bundleID+
				"&cid="+WWW.EscapeURL(clientID)+
				"&av="+appVersion+
				"&ea="+action+
				category+
				label+
				value+
				"&qt=2500"+ 
				agent +
				"&z="+(int)(UnityEngine.Random.value*10000000); // Avoid Caching
		new WWW(url, System.Text.Encoding.UTF8.GetBytes(body), headers);
	}
	
	public void sendEventHit(string category, string action, string label, int value)
	{
		doLogEvent(action, category, label, value.ToString());
	}
	
	public static void LogTransaction(string id, float revenue=-1f, string currency="", string affiliation="", string item="",int quantity=0) 
	{
		if(instance)
			instance.doLogTransaction(id, revenue, currency, affiliation, item, quantity);
	}
	void doLogTransaction(string id, float revenue, string currency, string affiliation, string item, int quantity)
	{
		string revs=String.Empty;
		id=WWW.EscapeURL(id);
		// Revenue below zero, including the default -1, leaves tr out; an empty currency or
		// affiliation is left out too.
		if(revenue>=0f)
			revs= "&tr=" + revenue.ToString(System.Globalization.CultureInfo.InvariantCulture);
		if(currency.Length>0)
			currency= "&cu=" + WWW.EscapeURL(currency);
		if(affiliation.Length>0)
			affiliation= "&ta=" + WWW.EscapeURL(affiliation);
		
		string body="v=1"+
			"&ul="+lang +
				"&t=transaction"+
				"&sr="+screenRes+
				"&an="+ WWW.EscapeURL(appName)+
				"&tid=" + propertyID+
				"&aid="+bundleID+
				"&cid="+WWW.EscapeURL(clientID)+
				"&av="+appVersion+
				"&ti="+id+
				revs+
				currency+
				affiliation+
				"&qt=2500"+
				agent +
				"&z="+(int)(UnityEngine.Random.value*10000000); // Avoid Caching
		new WWW(url, System.Text.Encoding.UTF8.GetBytes(body), headers);
		
		// The item goes in a second hit that shares the escaped ti id; the default quantity 0
		// still sends &iq=0, and only a negative quantity leaves it out.
		if(item.Length>0)
		{
			string quas=String.Empty;
			item=WWW.EscapeURL(item);
			if(quantity>=0)
				quas= "&iq=" + quantity;
			
			body="v=1"+
				"&ul="+lang +
					"&t=item"+
					"&sr="+screenRes+
					"&an="+ WWW.EscapeURL(appName)+
					"&tid=" + propertyID+
					"&aid="+bundleID+
					"&cid="+WWW.EscapeURL(clientID)+
					"&av="+appVersion+
					"&ti="+id+
					"&in="+item+
					quas+
					"&qt=2500"+
					agent +
					"&z="+(int)(UnityEngine.Random.value*10000000); // Avoid Caching
			new WWW(url, System.Text.Encoding.UTF8.GetBytes(body), headers);
		}
		
	}
		
	public static void LogSocial(string network, string action, string target)
	{
		if(instance)
			instance.doLogSocial(network, action, target);
	}
	void doLogSocial(string network, string action, string target)
	{
		// All three values are escaped because each is written straight into the body.
		network =WWW.EscapeURL(network);
		action =WWW.EscapeURL(action);
		target =WWW.EscapeURL(target);
		
		string body="v=1"+
			"&ul="+lang +
				"&t=social"+
				"&sr="+screenRes+
				"&an="+ WWW.EscapeURL(appName)+
				"&tid=" + propertyID+
				"&aid="+bundleID+
				"&cid="+WWW.EscapeURL(clientID)+
				"&av="+appVersion+
				"&sn="+network+
				"&sa="+action+
				"&st="+target+
				"&qt=2500"+
				agent +
				"&z="+(int)(UnityEngine.Random.value*10000000); // Avoid Caching
		new WWW(url, System.Text.Encoding.UTF8.GetBytes(body), headers);
		
	}
}
