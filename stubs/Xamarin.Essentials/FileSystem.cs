// Stand-in for Xamarin.Essentials' FileSystem, whose served package throws off a phone: the app's
// folders under one data folder, ~/.signedurl unless the SIGNEDURL_DATA setting points elsewhere.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        private static string DataDirectory =>
            Environment.GetEnvironmentVariable("SIGNEDURL_DATA")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".signedurl");

        public static string AppDataDirectory => Directory.CreateDirectory(Path.Combine(DataDirectory, "files")).FullName;

        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(DataDirectory, "cache")).FullName;
    }
}
