/*
 * Base class for benchmarks. StartBenchmark deletes the Screenshots folder under
 * Application.dataPath, stores the status callback, using a no-op when it is null, and then calls
 * the OnStartBenchmark hook for subclasses. TakeScreenshot writes PNG files into that folder or
 * into one of its subfolders, creating the folder when needed.
 */
using System;
using System.IO;
using UnityEngine;

public class ZS_BenchmarkScript : MonoBehaviour
{
    public enum StatusType
    {
        Info,
        Warning,
        Error
    }

    private string kFolderName;

    protected Action<string, StatusType> updateStatus { get; private set; }
    public void StartBenchmark(Action<string, StatusType> status)
    {

        kFolderName = Application.dataPath + "/Screenshots";
        if (Directory.Exists(kFolderName))
        {
            // The recursive delete removes screenshots from earlier runs before new ones are
            // taken.
            Directory.Delete(kFolderName, true);
        }
        updateStatus = status;
        if (updateStatus == null)
        {
            // Subclasses can call updateStatus without a null check.
            updateStatus = DummyStatus;
        }
        OnStartBenchmark();
    }

    protected virtual void OnStartBenchmark()
    {

    }

    private void DummyStatus(string status, StatusType type)
    {
    }

    protected void TakeScreenshot(string subfolder, string screenshotName)
    {
        var kSubFolderLocation = "";
        var kFileName = screenshotName + ".png";
        // An empty subfolder writes straight into the Screenshots folder.
        if (subfolder.Length == 0)
        {
            kSubFolderLocation = kFolderName + "/";
        }
        else
        {
            kSubFolderLocation = kFolderName + "/" + subfolder + "/";
        }

        if (!Directory.Exists(kSubFolderLocation))
        {
            Directory.CreateDirectory(kSubFolderLocation);
        }

        UnityEngine.ScreenCapture.CaptureScreenshot(kSubFolderLocation + "/" + kFileName);
    }
}
