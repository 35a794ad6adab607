// Stand-in for the Unity engine's AssetBundle (the engine can't be had here). The bundles' art is missing:
// a bundle loads from any file or bytes, its assets are blank placeholders of the asked type and it lists none.
using System;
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

	public class AssetBundle : Object
	{
		internal AssetBundle(string name)
		{
			this.name = name;
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			AssetBundleCreateRequest request = new AssetBundleCreateRequest();
			if (path == null || !File.Exists(path))
				Debug.LogError("Unable to open archive file: " + path);
			else
				request.m_AssetBundle = new AssetBundle(Path.GetFileName(path));
			Engine.CompleteNextFrame(request);
			return request;
		}

		internal static AssetBundle LoadFromMemory(byte[] binary)
		{
			return binary == null ? null : new AssetBundle("memory");
		}

		public bool Contains(string name)
		{
			return false;
		}

		public Object LoadAsset(string name, Type type)
		{
			return EngineHost.Placeholder(type, name);
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			return new T[0];
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			m_Destroyed = true;
		}
	}
}
