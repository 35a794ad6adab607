/*
 * Model of a node, holding the name and address read from a JSON object, with getters and setters.
 */
using SimpleJSONExt;

namespace DorsaLor.Network.Consul.Model {
	public class Node {
		private string mNode;
		private string mAddress;

		public Node (JSONClass data) {
			mNode = (string)data ["Node"];
			mAddress = (string)data ["Address"];
		}

		public string GetNode() {
			return mNode;
		}

		public void SetNode(string node) {
			mNode = node;
		}

		public string GetAddress() {
			return mAddress;
		}

		public void SetAddress(string address) {
			mAddress = address;
		}
	}
}
