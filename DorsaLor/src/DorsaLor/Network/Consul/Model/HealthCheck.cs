/*
 * Model of one health-check entry, filled from a JSON object by the constructor and then read or
 * changed through paired getters and setters.
 */
using SimpleJSONExt;

namespace DorsaLor.Network.Consul.Model {
	public class HealthCheck {
		private string mNode;
		private string mCheckId;
		private string mName;
		private string mStatus;
		private string mNotes;
		private string mOutput;
		private string mServiceId;
		private string mServiceName;

		/// <summary>
		/// Node, CheckID, Name, Status and ServiceID are read directly. ServiceName and Output fall
		/// back to an empty string when their key is missing. Notes are never read from JSON, so
		/// they stay null until SetNotes is called.
		/// </summary>
		public HealthCheck (JSONClass data) {
			mNode = (string)data ["Node"];
			mCheckId = (string)data ["CheckID"];
			mName = (string)data ["Name"];
			mStatus = (string)data ["Status"];
			mServiceId = (string)data ["ServiceID"];
			mServiceName = data.ContainsKey ("ServiceName") ? (string)data ["ServiceName"] : string.Empty;
            // The key includes a leading space, so a plain Output key would not be found and would
            // give an empty string.
            mOutput = data.ContainsKey(" Output") ? (string)data [" Output"] : string.Empty;
        }

		public string GetNode() {
			return mNode;
		}

		public void SetNode(string node) {
			mNode = node;
		}

		public string GetCheckId() {
			return mCheckId;
		}

		public void SetCheckId(string checkId) {
			mCheckId = checkId;
		}

		public string GetName() {
			return mName;
		}

		public void SetName(string name) {
			mName = name;
		}

		public string GetStatus() {
			return mStatus;
		}

		public void SetStatus(string status) {
			mStatus = status;
		}

		public string GetNotes() {
			return mNotes;
		}

		public void SetNotes(string notes) {
			mNotes = notes;
		}

		public string GetOutput() {
			return mOutput;
		}

		public void SetOutput(string output) {
			mOutput = output;
		}

		public string GetServiceId() {
			return mServiceId;
		}

		public void SetServiceId(string serviceId) {
			mServiceId = serviceId;
		}

		public string GetServiceName() {
			return mServiceName;
		}

		public void SetServiceName(string serviceName) {
			mServiceName = serviceName;
		}
	}
}
