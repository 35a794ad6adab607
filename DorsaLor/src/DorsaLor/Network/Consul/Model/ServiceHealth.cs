/*
 * Groups one service with its node and health checks, parsed from one JSON object whose Service,
 * Node and Checks keys feed the model constructors.
 */
using SimpleJSONExt;
using System.Collections.Generic;

namespace DorsaLor.Network.Consul.Model {
	public class ServiceHealth {
		private Node mNode;
		private Service mService;
		private List<HealthCheck> mChecks = new List<HealthCheck> ();

		public ServiceHealth (JSONClass data) {
			mService = new Service ((JSONClass)data ["Service"]);
			mNode = new Node ((JSONClass)data ["Node"]);

			var checks = data ["Checks"].AsArray;
			// Each check entry is cast to a JSON object and parsed in array order.
			checks.Each ((check) => {
				mChecks.Add (new HealthCheck ((JSONClass)check));
			});
		}

		public Node GetNode() {
			return mNode;
		}

		public void SetNode(Node node) {
			mNode = node;
		}

		public Service GetService() {
			return mService;
		}

		public void SetService(Service service) {
			mService = service;
		}

		/// <summary>
		/// Returns the live list, not a copy.
		/// </summary>
		public List<HealthCheck> GetChecks() {
			return mChecks;
		}

		public void SetChecks(List<HealthCheck> checks) {
			mChecks = checks;
		}
	}
}
