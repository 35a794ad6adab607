/*
 * Caches user avatar textures in memory by URL and on disk by user id. The disk copy is used only
 * while the URL stored for that user still matches the URL being requested. RequestAvatar answers
 * from memory or disk at once; otherwise it starts a download, sharing one download among all
 * callers of the same URL. Handle must be polled repeatedly to finish downloads. On completion it
 * invokes the callbacks, stores the texture as a PNG and rewrites the userId-to-URL metadata JSON
 * in the persistent data folder.
 */
using Facebook.Unity;
using SimpleJSONExt;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace DorsaLor
{
    public sealed class AvatarCache : IAvatarCache
    {
        private const string METADATA_PATH = "avatar_metadata.json";

        /// <summary>
        /// One in-flight download per URL. callbacks gathers every caller that asked for this URL
        /// while it was loading. userId belongs to the first caller, and the result is stored under
        /// that id.
        /// </summary>
        private struct RequestFromWeb
        {
            public string userId;
            public string url;
            public List<Action<string, Texture2D>> callbacks;
            public UnityWebRequest request;
        }

        /// <summary>
        /// Decoded textures keyed by URL. After a failed download an entry can hold null. Handle
        /// uses the presence of a key here to tell that a download finished.
        /// </summary>
        private Dictionary<string, Texture2D> m_LoadedAvatars = new Dictionary<string, Texture2D>();
        /// <summary>
        /// Maps a user id to the avatar URL last fetched for that user. It is persisted as JSON and
        /// decides whether the file on disk still matches a requested URL.
        /// </summary>
        private Dictionary<string, string> m_MetaData = new Dictionary<string, string>();
        /// <summary>
        /// In-flight downloads keyed by URL.
        /// </summary>
        private Dictionary<string, RequestFromWeb> m_AvatarsInLoading = new Dictionary<string, RequestFromWeb>();

        public AvatarCache()
        {
            // Loading the metadata here lets IsAvatarActual use the disk cache from the very first
            // request.
            LoadMetaData();
        }

        private void LoadMetaData()
        {
            // Any failure, including unparsable JSON, is logged and keeps whatever entries were
            // read so far. A missing file or a root that is not an object leaves the metadata
            // empty.
            try
            {
                JSONNode metaData = null;
                string metaDataPath = GetMetaDataPath();

                if (File.Exists(metaDataPath))
                {
                    metaData = JSONNode.LoadFromFile(metaDataPath);
                }
                else
                {
                    return;
                }

                JSONClass metaDataAsJsonClass = metaData.AsObject;
                if (metaDataAsJsonClass == null) return;

                foreach (var keyValue in metaDataAsJsonClass.GetDictionary())
                {
                    // Value.Value takes the node's string form, so the URL is stored as text.
                    m_MetaData[keyValue.Key] = keyValue.Value.Value;
                }
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("Failed to load avatar metadata: {0}", ex);
            }
        }

        private string GetMetaDataPath()
        {
            return Path.Combine(GetStoragePath(), string.Format("{0}{1}", Scripts.PlayerPrefsHelper.CachePrefix, METADATA_PATH));
        }

        /// <summary>
        /// Resolves in order: memory by URL, then disk by user id when the stored URL matches, then
        /// the network. The first two call back synchronously before returning. The network path
        /// calls back later from Handle.
        /// </summary>
        public void RequestAvatar(string userId, string url, Action<string, Texture2D> callback)
        {
            if (url == null)
            {
                callback(userId, null);
                return;
            }

            Texture2D texture = GetLoadedAvatar(url);
            if (texture != null)
            {
                
                callback(userId, texture);
                return;
            }

            // A different or unknown URL for this user means the disk file is stale or absent, so
            // the disk is skipped.
            if (IsAvatarActual(userId, url))
            {
                texture = GetAvatarFromCache(userId);
                if (texture != null)
                {
                    SetDebugTextureName(userId, texture);
                    // Caching under the URL lets later requests for the same URL skip the disk
                    // read.
                    m_LoadedAvatars[url] = texture;
                    callback(userId, texture);
                    return;
                }
            }

            RequestAvatarFromURL(userId, url, callback);
        }

        private void SetDebugTextureName(string userId, Texture2D texture)
        {
            texture.name = string.Format("Avatar for {0}", userId);
        }

        private bool IsAvatarActual(string userId, string url)
        {
            string oldUrl;
            if (m_MetaData.TryGetValue(userId, out oldUrl))
            {
                return string.CompareOrdinal(oldUrl, url) == 0;
            }
            return false;
        }

        private Texture2D GetAvatarFromCache(string userId)
        {
            if (m_MetaData.ContainsKey(userId))
            {
                // A missing file throws FileNotFoundException, which is an IOException.
                // LoadImageData logs it and returns null, and the caller falls through to
                // downloading.
                byte[] buffer = LoadImageData(userId);

                if (buffer != null)
                {
                    // The 2x2 size is only a starting size, because LoadImage resizes the texture
                    // to the image. Passing true makes it non-readable after upload. A texture
                    // that fails to decode is destroyed.
                    Texture2D texture = new Texture2D(2, 2);
                    if (texture.LoadImage(buffer, true))
                    {
                        return texture;
                    }
                    GameObject.Destroy(texture);
                }
            }

            return null;
        }

        private byte[] LoadImageData(string userId)
        {
            try
            {
                return File.ReadAllBytes(GetFilePathForAvatar(userId));
            }
            catch (IOException ex)
            {
                Debug.LogErrorFormat("Failed to read avatar for {0} from cache: {1}", userId, ex);
                return null;
            }
        }

        private Texture2D GetLoadedAvatar(string url)
        {
            Texture2D texture;
            if (m_LoadedAvatars.TryGetValue(url, out texture))
            {
                return texture;
            }
            return null;
        }

        /// <summary>
        /// Must be called repeatedly, for example each frame, for download callbacks to fire.
        /// Requests still in progress are left untouched.
        /// </summary>
        public void Handle()
        {
            foreach(var keyValue in m_AvatarsInLoading)
            {
                var request = keyValue.Value.request;
                // On a network or HTTP error every waiting callback receives null.
                if (request.isNetworkError || request.isHttpError)
                {
                    Debug.LogWarningFormat("Failed to download avatar from {0}: {1}", keyValue.Key, request.error);
                    OnAvatarLoaded(keyValue.Value, null);
                    request.Dispose();
                }
                else if (request.isDone)
                {
                    // The downloaded bytes are decoded again into a new texture. If that fails,
                    // every callback receives null.
                    var textureDownloader = (DownloadHandlerTexture)request.downloadHandler;
                    var t1 = textureDownloader.texture;
                    var texture = new Texture2D(t1.width, t1.height);
                    if (!texture.LoadImage(textureDownloader.data))
                    {
                        GameObject.Destroy(texture);
                        texture = null;
                    }

                    OnAvatarLoaded(keyValue.Value, texture);
                    request.Dispose();
                }
            }

            // Entries can't be removed while the first loop enumerates the dictionary, so finished
            // ones are removed here. OnAvatarLoaded added each finished URL to m_LoadedAvatars,
            // even with a null texture, and that is what identifies them.
            if (m_AvatarsInLoading.Count > 0)
            {
                foreach (var keyValue in m_LoadedAvatars)
                {
                    if (m_AvatarsInLoading.ContainsKey(keyValue.Key))
                    {
                        m_AvatarsInLoading.Remove(keyValue.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Callbacks run first; then memory, metadata and, for a decoded texture, the PNG file are
        /// updated. The URL is recorded in the metadata even on failure, and the whole metadata
        /// file is rewritten on every completion.
        /// </summary>
        private void OnAvatarLoaded(RequestFromWeb request, Texture2D texture)
        {
            foreach (var callback in request.callbacks)
            {
                callback(request.userId, texture);
            }

            m_LoadedAvatars[request.url] = texture;
            m_MetaData[request.userId] = request.url;

            if (texture != null)
            {
                SetDebugTextureName(request.userId, texture);
                SaveAvatarToCache(request.userId, texture);
            }

            SaveMetaData();
        }

        private void SaveAvatarToCache(string userId, Texture2D texture)
        {
            try
            {
                // Re-encoding as PNG lets LoadImage read the file back whatever the downloaded
                // format was. FileMode.Create overwrites this user's previous file.
                byte[] b = texture.EncodeToPNG();
                using (var fs = new FileStream(GetFilePathForAvatar(userId), FileMode.Create))
                {
                    fs.Write(b, 0, b.Length);
                }
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("Failed to write avatar for user {0} into cache: {1}", userId, ex);
            }
        }

        private string GetFilePathForAvatar(string userId)
        {
            return Path.Combine(GetStoragePath(), string.Format("avatar_{0}.png", userId));
        }

        private void SaveMetaData()
        {
            // Rebuilds the whole JSON from m_MetaData. Only IOException is caught, so other
            // exception types from saving reach the caller.
            var json = new JSONClass();
            foreach (var keyValue in m_MetaData)
            {
                json[keyValue.Key] = keyValue.Value; 
            }

            try
            {
                json.SaveToFile(GetMetaDataPath());
            }
            catch (IOException ex)
            {
                Debug.LogErrorFormat("Failed to save metadata: {0}", ex);
            }
        }

        private void RequestAvatarFromURL(string userId, string url, Action<string, Texture2D> callback)
        {
            // A later request for a URL already downloading only adds its callback. Its userId is
            // not recorded.
            if (m_AvatarsInLoading.ContainsKey(url))
            {
                m_AvatarsInLoading[url].callbacks.Add(callback);
                return;
            }

            // Clears a null left by an earlier failed download. Without this, Handle would find
            // the URL in m_LoadedAvatars and drop the new request before it finished.
            m_LoadedAvatars.Remove(url);

            // true requests a non-readable texture.
            var www = UnityWebRequestTexture.GetTexture(url, true);

            www.SendWebRequest();
            
            m_AvatarsInLoading.Add(url, new RequestFromWeb() { userId = userId, url = url, callbacks = new List<Action<string, Texture2D>>() { callback }, request = www });
        }

        private string GetStoragePath()
        {
            return Application.persistentDataPath;
        }

        /// <summary>
        /// Deletes the cached file and metadata entry of every user id not in actualFriendIds, then
        /// saves the metadata. File.Delete does not throw for a missing file. Textures already in
        /// memory are kept and are still served by URL.
        /// </summary>
        public void PurgeNotExisting(IEnumerable<string> actualFriendIds)
        {
            var listToRemove = new List<string>(m_MetaData.Keys);

            foreach (var id in actualFriendIds)
            {
                listToRemove.Remove(id);
            }

            foreach (var id in listToRemove)
            {
                try
                {
                    File.Delete(GetFilePathForAvatar(id));
                }
                catch (IOException ex)
                {
                    Debug.LogErrorFormat("Failed to remove avatar for {0}: {1}", id, ex);
                }

                m_MetaData.Remove(id);
            }
            SaveMetaData();
        }
    }
}
