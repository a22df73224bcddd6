// Stand-in for Prime31's Etcetera plug-in on Android: the device's alert logs and keeps what it shows; the gallery is a folder.
using System.IO;
using UnityEngine;

public static class EtceteraAndroid
{
    public static string[] LastAlert;

    public static void showAlert(string title, string message, string positiveButton)
    {
        Debug.Log("Alert: " + title + ": " + message);
        LastAlert = new string[] { title, message, positiveButton };
    }

    public static bool saveImageToGallery(string pathToPhoto, string title)
    {
        string gallery = Path.Combine(Application.persistentDataPath, "Gallery");
        Directory.CreateDirectory(gallery);
        File.Copy(pathToPhoto, Path.Combine(gallery, title + ".png"), true);
        return true;
    }
}
