// Stand-in for Unity IAP's receipt-validation Obfuscator (UnityEngine.Purchasing.Security), called by the
// generated AppleTangle/GooglePlayTangle files. The tangles hide the stores' key material: this stand-in
// decodes nothing and reads none of it. Every call throws, so no receipt check built on the tangles can
// pass (it stays closed: no purchase is ever taken as valid).
using System;

namespace UnityEngine.Purchasing.Security
{
	public static class Obfuscator
	{
		public static byte[] DeObfuscate(byte[] data, int[] order, int key)
		{
			throw new NotSupportedException("Receipt key material is not available in this build: no receipt can be validated.");
		}
	}
}
