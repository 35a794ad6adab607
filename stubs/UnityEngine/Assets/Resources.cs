// Stand-in for the Unity engine's Resources (the engine can't be had here). The art is missing: a path
// that the host registered (EngineHost.RegisterResource) gives that asset, any other path a blank
// placeholder of the asked type (see EngineHost.Placeholder).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;

		public Object asset
		{
			get { return m_Asset; }
		}
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			return EngineHost.LoadResource(path, systemTypeInstance);
		}

		public static ResourceRequest LoadAsync(string path)
		{
			return LoadAsync(path, typeof(Object));
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return LoadAsync(path, typeof(T));
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest request = new ResourceRequest();
			request.m_Asset = Load(path, type);
			Engine.CompleteNextFrame(request);
			return request;
		}

		public static Object[] LoadAll(string path)
		{
			return LoadAll(path, typeof(Object));
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			return EngineHost.LoadAllResources(path, systemTypeInstance).ToArray();
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<Object> all = EngineHost.LoadAllResources(path, typeof(T));
			T[] result = new T[all.Count];
			for (int i = 0; i < all.Count; i++)
				result[i] = (T)all[i];
			return result;
		}
	}
}
