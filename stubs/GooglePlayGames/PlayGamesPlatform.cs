// Stand-in for Google Play Games (GooglePlayGames): local sign-in and a saved-games client keeping files under persistentDataPath/cloud.
using System;
using System.IO;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser
    {
        public bool authenticated { get; internal set; }
    }

    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;
        public static PlayGamesPlatform Instance { get { return instance ??= new PlayGamesPlatform(); } }
        public static PlayGamesPlatform Activate() { return Instance; }

        static PlayGamesPlatform() { EngineLoop.OnReset += () => instance = null; }

        public PlayGamesLocalUser localUser { get; } = new PlayGamesLocalUser();
        public ISavedGameClient SavedGame { get; } = new LocalSavedGameClient();
        /// <summary>
        /// Sign-in always succeeds, and the callback runs before Authenticate returns. The real
        /// platform signs in through Google Play services, answers later and can fail.
        /// </summary>
        public void Authenticate(Action<bool> callback) { localUser.authenticated = true; callback?.Invoke(true); }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success = 1, TimeoutError = -1, InternalError = -2, AuthenticationError = -3, BadInputError = -4 }

    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }
        string Filename { get; }
        DateTime LastModifiedTimestamp { get; }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void CommitUpdate(ISavedGameMetadata metadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
    }

    internal class LocalSavedGameMetadata : ISavedGameMetadata
    {
        public bool IsOpen { get; internal set; }
        public string Filename { get; internal set; }
        public DateTime LastModifiedTimestamp { get; internal set; }
    }

    // Each saved game is one file in Application.persistentDataPath/cloud, the cloud's place on this machine.
    internal class LocalSavedGameClient : ISavedGameClient
    {
        static string Folder { get { return Path.Combine(Application.persistentDataPath, "cloud"); } }
        static string PathOf(ISavedGameMetadata m) { return Path.Combine(Folder, m.Filename); }
        static bool Valid(string name) { return !string.IsNullOrEmpty(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name != "." && name != ".."; }
        static bool Authed { get { return PlayGamesPlatform.Instance.localUser.authenticated; } }

        /// <summary>
        /// Unlike the real client, this takes no data source or conflict strategy and never reaches
        /// a server. The timestamp is the local file's write time, or DateTime's default when no
        /// file exists yet.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!Authed) { callback?.Invoke(SavedGameRequestStatus.AuthenticationError, null); return; }
            if (!Valid(filename)) { callback?.Invoke(SavedGameRequestStatus.BadInputError, null); return; }
            var m = new LocalSavedGameMetadata { IsOpen = true, Filename = filename };
            if (File.Exists(PathOf(m))) m.LastModifiedTimestamp = File.GetLastWriteTime(PathOf(m));
            callback?.Invoke(SavedGameRequestStatus.Success, m);
        }

        /// <summary>
        /// Unlike the real client, this has no metadata-update argument and answers before
        /// returning. The metadata it hands back is closed, so reading or committing again needs a
        /// fresh open.
        /// </summary>
        public void CommitUpdate(ISavedGameMetadata metadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!Authed) { callback?.Invoke(SavedGameRequestStatus.AuthenticationError, null); return; }
            if (metadata == null || !metadata.IsOpen || updatedBinaryData == null) { callback?.Invoke(SavedGameRequestStatus.BadInputError, null); return; }
            try
            {
                Directory.CreateDirectory(Folder);
                File.WriteAllBytes(PathOf(metadata), updatedBinaryData);
            }
            catch (IOException) { callback?.Invoke(SavedGameRequestStatus.InternalError, null); return; }
            catch (UnauthorizedAccessException) { callback?.Invoke(SavedGameRequestStatus.InternalError, null); return; }
            callback?.Invoke(SavedGameRequestStatus.Success, new LocalSavedGameMetadata { IsOpen = false, Filename = metadata.Filename, LastModifiedTimestamp = DateTime.Now });
        }

        // A save that was never committed reads back as zero bytes, as an opened new snapshot does.
        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            if (!Authed) { completedCallback?.Invoke(SavedGameRequestStatus.AuthenticationError, null); return; }
            if (metadata == null || !metadata.IsOpen) { completedCallback?.Invoke(SavedGameRequestStatus.BadInputError, null); return; }
            byte[] data;
            try { data = File.Exists(PathOf(metadata)) ? File.ReadAllBytes(PathOf(metadata)) : new byte[0]; }
            catch (IOException) { completedCallback?.Invoke(SavedGameRequestStatus.InternalError, null); return; }
            completedCallback?.Invoke(SavedGameRequestStatus.Success, data);
        }
    }
}
