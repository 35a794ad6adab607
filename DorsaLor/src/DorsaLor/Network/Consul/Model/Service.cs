/*
 * Model of a service entry, built either from a Consul JSON object or from plain values through
 * Build, then changed through setters.
 */
using SimpleJSONExt;
using System.Collections.Generic;

namespace DorsaLor.Network.Consul.Model {
	public class Service {

		public enum Type {
			PUBLIC, PRIVATE
		}

		private string mId;
		private string mService;
		private int mPort;
		private string mAddress;
		private List<string> mTags = new List<string> ();
		private string mState;
		/// <summary>
		/// Defaults to PRIVATE; the JSON constructor never sets it, so services parsed from JSON
		/// are PRIVATE.
		/// </summary>
		protected Type mType = Type.PRIVATE;

		/// <summary>
		/// Port is read as an int and each tag is added as a string; the state is left null.
		/// </summary>
		public Service(JSONClass data) {
			mId = (string)data ["ID"];
			mService = (string)data ["Service"];
			mAddress = (string)data ["Address"];
			mPort = data ["Port"].AsInt;
			data ["Tags"].AsArray.Each ((t) => {
				mTags.Add ((string)t);
			});
		}

		/// <summary>
		/// Used by Build; the tag list stays empty and the state stays null.
		/// </summary>
		protected Service(string address, int port, string name, string id, Service.Type type) {
			mAddress = address;
			mId = id;
			mService = name;
			mType = type;
			mPort = port;
		}

		public static Service Build(string name, string id, string address, int port, Service.Type type) {
			Service service = new Service (address, port, name, id, type);
			return service;
		}

		public string GetId() {
			return mId;
		}

		public void SetId(string id) {
			mId = id;
		}

		public string GetService() {
			return mService;
		}

		public void SetService(string service) {
			mService = service;
		}

		/// <summary>
		/// Returns the list itself, so a caller's changes alter this service's tags.
		/// </summary>
		public List<string> GetTags() {
			return mTags;
		}

		public void SetTags(List<string> tags) {
			mTags = tags;
		}

		public int GetPort() {
			return mPort;
		}

		public void setPort(int port) {
			mPort = port;
		}

		public string GetAddress() {
			return mAddress;
		}

		public void SetAddress(string address) {
			mAddress = address;
		}

		public Type GetServiceType() {
			return mType;
		}

		public void SetServiceType(Type type) {
			mType = type;
		}

		public string GetState() {
			return mState;
		}

		/// <summary>
		/// Returns this so a state can be set inline, for example right after Build.
		/// </summary>
		public Service SetState(string state) {
			mState = state;
			return this;
		}
	}
}
