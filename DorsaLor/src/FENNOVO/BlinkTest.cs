/*
 * Only exposes a MessageBlink field for the inspector; no behaviour.
 */
using UnityEngine;

namespace FENNOVO
{
    public class BlinkTest : MonoBehaviour
    {
        public MessageBlink m_Blink;
    }
}
