// The plain stand-in of the native host: the folders where it keeps the user's files. They lie
// under the folder that MELSANEX_USER_DIR names, or under ~/.melsanex.
using System;
using System.IO;

internal partial class Module1
{
    /// <summary>
    /// Writes the folder of this kind (0 application data, 1 documents), creating it when it is
    /// missing, into path. Returns 0 for an unknown kind or a path longer than size allows.
    /// </summary>
    internal static unsafe short GetSpecialProFolder(int folder, char* path, int size)
    {
        string root = Environment.GetEnvironmentVariable("MELSANEX_USER_DIR");
        if (string.IsNullOrEmpty(root))
        {
            root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".melsanex");
        }
        string name = folder == 0 ? "AppData" : folder == 1 ? "Documents" : null;
        if (name == null)
        {
            return 0;
        }
        string dir = Path.Combine(root, name);
        if (dir.Length >= size)
        {
            return 0;
        }
        Directory.CreateDirectory(dir);
        for (int i = 0; i < dir.Length; i++)
        {
            path[i] = dir[i];
        }
        path[dir.Length] = '\0';
        return 1;
    }
}
