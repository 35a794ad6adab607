using UnityEngine;
using SimpleJSONExt;
using Security;

namespace DorsaLor.Network.Consul {
	public class ConsulService : MonoBehaviour {
		
	}
}
