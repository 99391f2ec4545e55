/*
 * Builds paths under Application.dataPath with forward slashes and wraps directory creation, text
 * writing and deletion so that missing folders are created and missing files are skipped.
 */
using UnityEngine;
using System.IO;

public static class PathUtils {
    private const string FolderFormat = "{0}/{1}";

    public static string CreateDirectoryTreeIfNotPresent(string pathInAssetsFlolder) {
        string path = string.Format(FolderFormat, Application.dataPath, pathInAssetsFlolder);
        if (!Directory.Exists(path)) {
            Directory.CreateDirectory(path);
        }
        return path;
    }

    public static void CreateAndWriteFile(string pathInAssetsFlolder, string fileName, string data) {
        string folderPath = CreateDirectoryTreeIfNotPresent(pathInAssetsFlolder);

        // Overwrites any existing file; the folder is created first if absent.
        File.WriteAllText(string.Format(FolderFormat, folderPath, fileName), data);
    }

    public static string GetAbsolutePath(string pathInAssetsFlolder, string fileName = null) {
        string folderPath = string.Format(FolderFormat, Application.dataPath, pathInAssetsFlolder);
        // Without a file name only the folder path is returned, e.g. dataPath +
        // "/Resources/Atlases/High".
        if (!string.IsNullOrEmpty(fileName)) {
            folderPath = string.Format(FolderFormat, folderPath, fileName);
        }
        return folderPath;
    }

    public static void DeleteFile(string path) {
        if (File.Exists(path)) {
            File.Delete(path);
        }
    }
}
