using Common.QRDebug;
using UnityEngine;
using System;
using System.Reflection;

/// <summary>
/// This script will fetch the version of the application from the assembly and update the component
/// </summary>
[RequireComponent(typeof(UILabel))]
public class VersionNumber : MonoBehaviour 
{
    /// <summary>
    /// Returns the executing version
    /// </summary>
    public string Version
    {
        get
        {
            if (_version == null)
            {
                _version = BuildVersion(false);
            }

            return _version;
        }
    }

    public bool ShowVersionInformation = false;
    public bool ShowVersionDuringTheFirst20Seconds = true;

    private string _version;
    private UILabel _label;

    /// <summary>
    /// Generates the version number.
    /// </summary>
    /// <param name="showRevision"></param>
    /// <returns></returns>
    public static string BuildVersion(bool showRevision)
    {
        // Subtracted from the assembly build number, so a build number of 5280 shows as 4; smaller
        // build numbers give a negative third part.
        const int milestoneDiff = 5276;

        Version v = Assembly.GetExecutingAssembly().GetName().Version;

        int build = v.Build - milestoneDiff;

        string version = v.Major + "." + v.Minor + "." + build;
        if (showRevision)
        {
            version += "(rev " + v.Revision + ")";
        }

        return version;
    }

    void Start()
    {
        ScreenMessageQueue.LogMessage(String.Format("Currently running version is {0}", Version));

        _label = GetComponent<UILabel>();

        //Destroy after 20 sec to show version in game
        if( ShowVersionDuringTheFirst20Seconds )
        {
            ShowVersionInformation = true;
            // Removes the label's object, and with it the version text, after 20 seconds.
            Destroy(gameObject, 20.0f);
        }

        // Set just above when the 20-second option is on, so that option always shows the version.
        if (ShowVersionInformation)
        {
            _label.text = String.Format("v{0}", Version);

            Debug.Log(_label.text);
        }
    }
}
