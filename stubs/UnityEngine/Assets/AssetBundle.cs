// Stand-in for the Unity engine's AssetBundle (the engine can't be had here). The bundles' art is missing:
// a bundle loads from any file or bytes, its assets are blank placeholders of the asked type and it lists none.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle m_AssetBundle;

		public AssetBundle assetBundle
		{
			get { return m_AssetBundle; }
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal Object m_Asset;
		internal Object[] m_AllAssets = new Object[0];

		public Object asset
		{
			get { return m_Asset; }
		}

		public Object[] allAssets
		{
			get { return m_AllAssets; }
		}
	}

	public class AssetBundle : Object
	{
		static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();

		internal AssetBundle(string name)
		{
			this.name = name;
			s_Loaded.Add(this);
		}

		public bool isStreamedSceneAssetBundle
		{
			get { return false; }
		}

		public static AssetBundle LoadFromFile(string path)
		{
			return LoadFromFile(path, 0u, 0ul);
		}

		public static AssetBundle LoadFromFile(string path, uint crc)
		{
			return LoadFromFile(path, crc, 0ul);
		}

		public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
		{
			if (path == null || !File.Exists(path))
			{
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
			return new AssetBundle(Path.GetFileName(path));
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			return LoadFromFileAsync(path, 0u, 0ul);
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc)
		{
			return LoadFromFileAsync(path, crc, 0ul);
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc, ulong offset)
		{
			AssetBundleCreateRequest request = new AssetBundleCreateRequest();
			request.m_AssetBundle = LoadFromFile(path, crc, offset);
			Engine.CompleteNextFrame(request);
			return request;
		}

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			return LoadFromMemory(binary, 0u);
		}

		public static AssetBundle LoadFromMemory(byte[] binary, uint crc)
		{
			return binary == null ? null : new AssetBundle("memory");
		}

		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
		{
			return LoadFromMemoryAsync(binary, 0u);
		}

		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary, uint crc)
		{
			AssetBundleCreateRequest request = new AssetBundleCreateRequest();
			request.m_AssetBundle = LoadFromMemory(binary, crc);
			Engine.CompleteNextFrame(request);
			return request;
		}

		public static AssetBundle[] GetAllLoadedAssetBundles()
		{
			return s_Loaded.ToArray();
		}

		public static void UnloadAllAssetBundles(bool unloadAllObjects)
		{
			foreach (AssetBundle b in s_Loaded.ToArray())
				b.Unload(unloadAllObjects);
		}

		public bool Contains(string name)
		{
			return false;
		}

		public string[] GetAllAssetNames()
		{
			return new string[0];
		}

		public string[] GetAllScenePaths()
		{
			return new string[0];
		}

		public Object LoadAsset(string name)
		{
			return LoadAsset(name, typeof(Object));
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return (T)LoadAsset(name, typeof(T));
		}

		public Object LoadAsset(string name, Type type)
		{
			return EngineHost.Placeholder(type, name);
		}

		public AssetBundleRequest LoadAssetAsync(string name)
		{
			return LoadAssetAsync(name, typeof(Object));
		}

		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
		{
			return LoadAssetAsync(name, typeof(T));
		}

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			AssetBundleRequest request = new AssetBundleRequest();
			request.m_Asset = LoadAsset(name, type);
			request.m_AllAssets = new Object[] { request.m_Asset };
			Engine.CompleteNextFrame(request);
			return request;
		}

		public Object[] LoadAllAssets()
		{
			return new Object[0];
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			return new T[0];
		}

		public Object[] LoadAllAssets(Type type)
		{
			return new Object[0];
		}

		public AssetBundleRequest LoadAllAssetsAsync()
		{
			AssetBundleRequest request = new AssetBundleRequest();
			Engine.CompleteNextFrame(request);
			return request;
		}

		public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object
		{
			return LoadAllAssetsAsync();
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			s_Loaded.Remove(this);
			m_Destroyed = true;
		}
	}
}
