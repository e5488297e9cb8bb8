/*
 * Records game events as pipe-separated text lines and posts them to an upload endpoint at
 * intervals. The first instance becomes the static singleton and starts a session: Clear resets
 * the buffers, and LogStart builds the session file name and logs platform, system and resolution
 * details. Log and LogBreak append lines to the upload buffer, and Update starts UploadAppend each
 * time uploadTimer passes uploadLogDelay, which sends the buffer and empties it. UploadScreen
 * captures, shrinks and posts a PNG of the screen.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;



/// <summary>
/// Class for logging game events.
/// </summary>

public class GameEventTracker : MonoBehaviour 
{
	/// <summary>
	/// Set by the first Awake; most static methods read their settings through it, so they depend
	/// on that Awake having run.
	/// </summary>
	private static GameEventTracker instance;
	
	public string gameName = "";
	public string baseUploadURL = "http://gamedata.example/GameData/UploadAppend.php";
	public string baseUploadScreenURL = "http://gamedata.example/GameData/UploadScreen.php";
	public float uploadLogDelay= 5;
	
	public bool isVerbose = true;
	public bool logEditor = true;
	
	private static string currentStartDateTime;
	private static string filename;
	private static string screenshotFileNameStart;
	
	/// <summary>
	/// events collects lines only while storeAllEvents is true and is what Dump writes;
	/// uploadEvents collects every line until UploadAppend takes it.
	/// </summary>
	private static string events;
	private static string uploadEvents;
	private static string platformID;
	private static bool isLoggingEnabled = true;
	private static bool storeAllEvents = false;
	private static int screenshotCounter = 0;
	private static float uploadTimer;
	
    void Awake()
    {
		
		// Any later tracker destroys its own object, so only the first one logs.
		if( instance == null )
		{
			instance = this;
			Init();
			GameEventTracker.Log("Level", Application.loadedLevelName);
		}
		else
		{
			Destroy( gameObject );
		}
    }
	void OnLevelWasLoaded()
	{
		if( instance == this )
		{
			GameEventTracker.Log("Level", Application.loadedLevelName);
		}
	}
	
    // Use this for initialization
    private static void Init () 
	{
		isLoggingEnabled = true;
		Clear();
    }
	public static void Clear()
	{
		events = "";
		uploadEvents = "";
		screenshotCounter = 0;
		platformID = Application.platform.ToString();
		
		LogStart();
	}
	private static void LogStart()
	{
		// Returns before building filename, so in this case filename keeps its earlier value.
		if(instance.logEditor==false && Application.isEditor==true)
		{
			return;
		}

		currentStartDateTime = System.String.Format("{0:d.M.yyyy.HH.mm.ss}", System.DateTime.Now);
		
		// Path shape is gameName/gameName.platform.start-time.txt, with the time written as
		// day.month.year.hour.minute.second.
		filename = instance.gameName+"/"+instance.gameName+".";
		filename += platformID+".";
		filename += currentStartDateTime+".txt";
		
		if(instance.isVerbose)
		{
			Debug.LogWarning("GameEvenTracker.LogStart: "+filename);
		}
		
		screenshotFileNameStart = instance.gameName+".Screen."+currentStartDateTime;
		
		Log("GameStart", currentStartDateTime, Vector3.zero);
		Log("Application", "Platform: "+Application.platform
				+" UnityVersion: "+Application.unityVersion
				+" SystemLanguage: "+Application.systemLanguage
				+" DataPath: "+Application.dataPath, Vector3.down*2);
		Log("System", "OperatingSystem: "+SystemInfo.operatingSystem
				+" GraphicsDeviceName: "+SystemInfo.graphicsDeviceName
				+" ProcessorType: "+SystemInfo.processorType
				+" ProcessorCount: "+SystemInfo.processorCount
				+" SystemMemorySize: "+SystemInfo.systemMemorySize, Vector3.down*4);
		Log("Resolution", "Width: "+Screen.width+" Height: "+Screen.height);
		
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Log("SystemInfo.deviceUniqueIdentifier ", SystemInfo.deviceUniqueIdentifier, Vector3.zero);
		}
	}
	public static void Log(string eventName, string eventData)
	{
		Log (eventName, eventData, Vector3.zero);
	}
	public static void Log(string eventName, string eventData, Vector3 position)
	{
		// Does nothing before the singleton exists or while logging is disabled.
		if( instance && isLoggingEnabled == true)
		{	
			if(instance.logEditor==false && Application.isEditor==true)
			{
				return;
			}
			
			string myEvent = "";
			// Line layout: elapsed time|name|data|position|frame rate|. The rate is 1/deltaTime
			// truncated; for example, a 0.02 s frame gives 50.
			myEvent += GetTimeText(Time.realtimeSinceStartup) + "|";
			myEvent += eventName+"|";
			myEvent += eventData+"|";
			myEvent += position+"|";
			myEvent += (int)(1/Time.deltaTime)+"|";
			myEvent += "\n";
			
			if(instance.isVerbose== true)
			{
				Debug.Log("GameEventTracker: "+myEvent);
			}
			
			if(storeAllEvents == true)
			{
				events+=myEvent;
			}
			// Always buffered for upload, whether or not storeAllEvents is on.
			uploadEvents+=myEvent;
		}
	}
	
	public static void LogBreak()
	{
		if(isLoggingEnabled == true)
		{
			if(instance.logEditor==false && Application.isEditor==true)
			{
				return;
			}

			// Separator line with no time, position or rate fields.
			string myEvent = "--------------------------------------";
			myEvent += "\n";
			
			if(storeAllEvents == true)
			{
				events+=myEvent;
			}
			
			uploadEvents+=myEvent;
		}
	}
	

    public static void Dump () {
		DumpToFile(GetFilename());
    }
	
	public static void DumpToFile(string path) 
	{		
		// Overwrites the file at path with the events buffer, which holds only lines logged while
		// storeAllEvents was true.
		using (StreamWriter outStream= File.CreateText(path))
		{
		    outStream.Write(events);
		}
	}
	
	public static string GetFilename()
	{
		return filename;
	}
	
	void Update()
	{
		if( isLoggingEnabled ==false)
			return;
		
		uploadTimer+= Time.deltaTime;
		// The timer is reset to zero rather than reduced, so uploads come about every
		// uploadLogDelay seconds (5 by default) plus up to one frame.
		if(uploadTimer > instance.uploadLogDelay)
		{
			StartCoroutine(UploadAppend());
			uploadTimer = 0;
		}
	}

	public static IEnumerator UploadAppend()
	{
		if( isLoggingEnabled ==false)
			yield break;
		
		if(instance.logEditor==false && Application.isEditor==true)
		{
			yield break;
		}

		if(instance.isVerbose== true)
		{
			Debug.Log("UploadAppend: "+uploadEvents);
		}
		
		if(uploadEvents != "")
		{
			// The buffer is taken and emptied before the request, so lines logged while the
			// request is in flight go into the next batch. The lines of a failed request are not
			// put back.
			string myUploadEvents = uploadEvents;
			uploadEvents = "";
			
			string url = instance.baseUploadURL;
			WWWForm form = new WWWForm();
			// Each batch is posted with the session filename alongside the batch text.
			form.AddField("filename",filename);
			form.AddField("data", myUploadEvents);
			
			WWW www = new WWW(url,form);
			yield return www;
			
			if(instance.isVerbose== true)
			{
				if (www.error != null) 
				{
					Debug.Log ("error: " + www.error);
				} 
				else 
				{
					Debug.Log ("UploadAppend successful");
				}
			}
			myUploadEvents = "";
		}
	}
	
	static public IEnumerator UploadScreen (int sendHeight) {
		string url = instance.baseUploadScreenURL;
	    // Waits until rendering has finished so that ReadPixels copies a complete frame.
	    yield return new WaitForEndOfFrame ();
	    Debug.Log("grabbing screenshot");
	    
		int width =  Screen.width;
		int height = Screen.height;
	    Texture2D tex =  new Texture2D (width,height, TextureFormat.RGB24, false);
	    
	    tex.ReadPixels(new Rect (0, 0, width, height), 0, 0);
		tex.Apply();
		
		// Keeps the aspect ratio; for example, a 1920x1080 screen with sendHeight 270 gives
		// sendWidth 480.
		int sendWidth = (int)((float)Screen.width*sendHeight/Screen.height);
		
		Texture2D sendTex =  new Texture2D (sendWidth, sendHeight, TextureFormat.RGB24, false);
		
		for(int y=0; y<sendHeight; y++)
		{		
			for(int x=0; x<sendWidth; x++)
			{
				// Samples the full-size capture bilinearly at normalised coordinates to shrink it.
				sendTex.SetPixel(x,y, tex.GetPixelBilinear((float)x/sendWidth, (float)y/sendHeight));
			}
		}
		
		sendTex.Apply();
		
	    byte[] bytes= sendTex.EncodeToPNG();
	    Destroy(tex);
	    Destroy(sendTex);
	    WWWForm form = new WWWForm();
	    // The counter gives each screenshot in a session a distinct name.
	    form.AddBinaryData("media", bytes, screenshotFileNameStart+screenshotCounter+".png", "image/png");
	    Debug.Log("upload started");
	 	screenshotCounter ++;

		WWW w = new WWW(url, form);
	   	yield return w;
	    
	    if (w.error != null) 
	    {
	        Debug.Log(w.error);
	    }
	    else 
	    {
	        Debug.Log("Finished Uploading Screenshot");
	    }
	}
	
	public static string GetTimeText(float time)
	{
		// Example: 3725.9 s gives hours 1, mins 2 and secs 5, so "01:02:05". Each part is
		// truncated and padded to two digits, and hours of 100 or more are printed in full.
		int hours = (int)(time/3600);
		int mins = (int)((time-(hours*60*60))/60);
		int secs = (int)(time-(mins*60)-(hours*60*60));
		
		string result = "";
		
		if(hours < 10)
		{
			result+="0"+hours;
		}
		else
		{
			result+=""+hours;
		}
		
		if(mins < 10)
		{
			result+=":0"+mins;
		}
		else
		{
			result+=":"+mins;
		}
		
		if(secs < 10)
		{
			result+=":0"+secs;
		}
		else
		{
			result+=":"+secs;
		}
		
		return result;
	}
}
