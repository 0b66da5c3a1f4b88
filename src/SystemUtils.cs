/*
 * Static helpers that hand work to the OS, a browser or native Android code: opening links,
 * sharing, email, the store page and saving images to the gallery. Most of them set
 * GameProcessorObject.IgnoreNextOnResumeAction before leaving the game. Email goes through an
 * Android Java object that is created on first use and cached in utilsPlugin. Attached images are
 * first copied under a fixed name into persistentDataPath.
 */
using UnityEngine;
using System.IO;

public class SystemUtils
{
    public static readonly int appId = 19;
    public static readonly int platform = 31;

	/// <summary>
	/// Stays null until InternalShareImageEmail first calls InitUtils; later calls reuse the same
	/// object.
	/// </summary>
	private static AndroidJavaObject utilsPlugin;

    public static void OpenUrl(string url)
    {
		GameProcessorObject.IgnoreNextOnResumeAction = true;
        Application.OpenURL (url);
    }

    public static void OpenTerms()
    {
        OpenUrl("https://torlevex.example/terms.php");
    }
		
	public static void SendEmail(string address, string subject, string body) {
		GameProcessorObject.IgnoreNextOnResumeAction = true;
		// A null image path makes InternalShareImageEmail send the mail without an attachment.
		InternalShareImageEmail (address, subject, body, null);
	}

    public static void ShareEmail(string title, string body, string path)
    {
        GameProcessorObject.IgnoreNextOnResumeAction = true;
        InternalShareImageEmail(string.Empty, title, body, path);
    }

    public static void SharePicture(string path)
    {
        GameProcessorObject.IgnoreNextOnResumeAction = true;
        Advt.Intance.SharePicture("Jigsaw Collection", path);
    }

    public static void ShareAppLink()
    {
        GameProcessorObject.IgnoreNextOnResumeAction = true;
        Advt.Intance.ShareAppLink("Jigsaw Collection", ConstantData.EmailBody + "\n\n" + ConstantData.StoreLinkToApp);
    }

    public static void SendEmailSupport()
    {
        GameProcessorObject.IgnoreNextOnResumeAction = true;
        UPJPlugin.upjContactUs("jigsaw.android@torlevex.example");
    }

    public static void OpenAppRatePage()
    {
        GeneralSettings.MarkRatePopupAsSeen();
        OpenAppPage(true);
    }

    public static void OpenAppPage(bool autoShow = false)
    {
        // Logs the rate result as "Accepted" before the store opens; the AutoShow value is "Yes"
        // only when called from OpenAppRatePage.
        Advt.Intance.LogAnalyticEvent(EventNames.RateUs_Result, EventParameterNames.Source, EventManager.currentView, EventParameterNames.AutoShow,
            autoShow ? "Yes" : "No", EventParameterNames.Result, "Accepted"
        );
        Application.OpenURL("market://details?id=" + Application.identifier);
    }

    public static void SaveImageToLibrary(string directory, string name, string title)
    {
        // RenameFile writes a copy named title next to the original, and that copy's path is added
        // to the gallery; the original file is left in place.
        WELLATROMediaUtils.Instance.AddPicToGallery(RenameFile(directory, name, title));
    }

    public static void OpenFacebookPage()
    {
        // appId 19 and platform 31 fill {0} and {1} in the query string.
        OpenUrl(string.Format("http://www.torlevex.example/r.php?s=fb&n={0}&p={1}", appId, platform));
    }

    public static void OpenTwitterPage()
    {
        OpenUrl(string.Format("http://www.torlevex.example/r.php?s=tw&n={0}&p={1}", appId, platform));
    }

    public static string CapitalizeString(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            return input;
        }
        // Only the first character is upper-cased and the rest is unchanged, so "hello world"
        // becomes "Hello world".
        return input[0].ToString().ToUpper() + input.Substring(1);
    }

	private static void InitUtils() {
		AndroidJavaClass playerUnity = new AndroidJavaClass("wellatro.androidutils.AndroidUtils");
		utilsPlugin = playerUnity.CallStatic<AndroidJavaObject>("getInstance");

		AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
		// The plugin receives the current Unity activity here, before any SendEmail call reaches
		// it.
		utilsPlugin.Call("setActivity", unityActivity);		
	}

    private static void InternalShareImageEmail(string address, string subject, string body, string imagePath)
    {
        if (utilsPlugin == null)
        {
            InitUtils();
        }

        // A null or empty path passes null to Java, so no attachment is sent.
        if (string.IsNullOrEmpty(imagePath))
        {
            utilsPlugin.Call("SendEmail", address, subject, body, null);
        }
        else
        {
            // Every share writes to the same MKJigsaw.jpg, overwriting the previous copy.
            utilsPlugin.Call("SendEmail", address, subject, body, CopyFileWithNewName(imagePath, "MKJigsaw.jpg"));
        }
    }

    private static string CopyFileWithNewName(string pathToFile, string newName)
    {
        // The whole file is read into memory; File.ReadAllBytes throws if the path does not exist.
        byte[] bytes = File.ReadAllBytes(pathToFile);

        string fullpath = Application.persistentDataPath + "/" + newName;

        // File.Create truncates any existing file with this name.
        FileStream fs = File.Create(fullpath);
        fs.Write(bytes, 0, bytes.Length);
        fs.Close();

        return fullpath;
    }

    private static string RenameFile(string directory, string oldName, string newName)
    {
        // If newName equals oldName, the file is rewritten with its own bytes.
        byte[] bytes = File.ReadAllBytes(directory + "/" + oldName);

        string fullpath = directory + "/" + newName;

        FileStream fs = File.Create(fullpath);
        fs.Write(bytes, 0, bytes.Length);
        fs.Close();

        return fullpath;
    }
}
