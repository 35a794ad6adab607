/*
 * Empty MonoBehaviour component with no fields or methods.
 */
using UnityEngine;
using SimpleJSONExt;

namespace DorsaLor.Network.Consul {
	public class ConsulService : MonoBehaviour {
		
	}
}
