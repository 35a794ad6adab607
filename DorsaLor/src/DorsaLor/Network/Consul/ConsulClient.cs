/*
 * Declares an empty client class and the string keys for service, node and health-check fields in
 * Consul JSON.
 */
using SimpleJSONExt;
using UnityEngine;
using DorsaLor.Network.Consul.Model;

namespace DorsaLor.Network.Consul {
	public class ConsulClient {
		
	}

	public class ConsulConstants {
		public const string Service = "Service";
		public const string ServiceID = "ID";
		/// <summary>
		/// Service and ServiceName share the same key, and so do NodeName and CheckNodeName.
		/// </summary>
		public const string ServiceName = "Service";
		public const string ServiceTags = "Tags";
		public const string ServiceAddress = "Address";
		public const string ServicePort = "Port";

		public const string Node = "Node";
		public const string NodeName = "Node";
		public const string NodeAdress = "Adress";

		public const string Checks = "Checks";
		public const string CheckNodeName = "Node";
		public const string CheckID = "CheckID";
		public const string CheckName = "Name";
		public const string CheckStatus = "Status";
		public const string CheckServiceID = "ServiceID";
		public const string ChecksServiceName = "ServiceName";
		/// <summary>
		/// Has a leading space, matching the key that HealthCheck reads.
		/// </summary>
		public const string ChecksOutput = " Output";
	}
}
