/*
 * Unity component with a single public pool size setting that defaults to 1.
 */
using UnityEngine;
using UnityEngine.Events;

namespace DorsaLor.Network.DB {
    public class ServerDB : MonoBehaviour {
        public int DB_PoolSize = 1;
    }
}
