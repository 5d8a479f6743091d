// Stand-in for Steamworks.NET's SteamApps, SteamUser, SteamFriends, SteamUtils and SteamRemoteStorage (written from the game's calls):
// the local user is the OS user, no DLC is owned, avatars are blank, remote storage is a folder under the user's home.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Steamworks
{
    public static class SteamApps
    {
        // Purchases answer unpaid: no DLC is installed, unless a test's own call sets this; nothing else does.
        public static bool dlcInstalledByTest;

        public static bool BIsDlcInstalled(AppId_t app) { return dlcInstalledByTest; }

        public static string GetCurrentGameLanguage()
        {
            string lang = Environment.GetEnvironmentVariable("STEAM_LANGUAGE");
            return string.IsNullOrEmpty(lang) ? "english" : lang;
        }
    }

    public static class SteamUser
    {
        static readonly CSteamID id = makeID();

        static CSteamID makeID()
        {
            uint h = 2166136261;
            // One account per process, so that two processes of one OS user are two lobby members.
            foreach (char c in Environment.UserName + Environment.ProcessId) h = (h ^ c) * 16777619;
            return new CSteamID(76561197960265728UL + h);
        }

        public static CSteamID GetSteamID() { return id; }
    }

    public static class SteamFriends
    {
        // Persona names of the other lobby members, as the lobby files give them.
        internal static readonly Dictionary<ulong, string> names = new Dictionary<ulong, string>();

        public static string GetPersonaName() { return Environment.UserName; }

        public static string GetFriendPersonaName(CSteamID id)
        {
            if (id.m_SteamID == SteamUser.GetSteamID().m_SteamID) return GetPersonaName();
            return names.TryGetValue(id.m_SteamID, out string name) ? name : "";
        }

        // An avatar image handle is its size in pixels.
        public static int GetSmallFriendAvatar(CSteamID id) { return 32; }
        public static int GetLargeFriendAvatar(CSteamID id) { return 64; }

        public static void ActivateGameOverlayToWebPage(string url) { }
        public static void ActivateGameOverlayInviteDialog(CSteamID lobby) { }
    }

    public static class SteamUtils
    {
        public static bool GetImageSize(int image, out uint width, out uint height)
        {
            width = height = (uint)Math.Max(image, 0);
            return image > 0;
        }

        public static bool GetImageRGBA(int image, byte[] dest, int size)
        {
            Array.Fill(dest, (byte)255, 0, size);
            return image > 0;
        }
    }

    public static class SteamRemoteStorage
    {
        const int quota = 100 << 20;

        static string dir => Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".steamstub", "remote", "480")).FullName;
        static string path(string name) => Path.Combine(dir, name);
        static FileInfo[] files() => new DirectoryInfo(dir).GetFiles().OrderBy(f => f.Name).ToArray();

        public static bool GetQuota(out int total, out int available)
        {
            total = quota;
            available = quota - (int)files().Sum(f => f.Length);
            return true;
        }

        public static int GetFileCount() { return files().Length; }

        public static string GetFileNameAndSize(int index, out int size)
        {
            FileInfo[] all = files();
            size = index < all.Length ? (int)all[index].Length : 0;
            return index < all.Length ? all[index].Name : "";
        }

        public static int GetFileSize(string name)
        {
            FileInfo f = new FileInfo(path(name));
            return f.Exists ? (int)f.Length : 0;
        }

        public static bool FileWrite(string name, byte[] data, int size)
        {
            GetQuota(out int total, out int available);
            if (size > available + GetFileSize(name)) return false;
            File.WriteAllBytes(path(name), data.AsSpan(0, size).ToArray());
            return true;
        }

        public static int FileRead(string name, byte[] data, int size)
        {
            if (!File.Exists(path(name))) return 0;
            byte[] all = File.ReadAllBytes(path(name));
            int n = Math.Min(size, all.Length);
            Array.Copy(all, data, n);
            return n;
        }

        public static bool FileDelete(string name)
        {
            if (name == "" || !File.Exists(path(name))) return false;
            File.Delete(path(name));
            return true;
        }
    }
}
