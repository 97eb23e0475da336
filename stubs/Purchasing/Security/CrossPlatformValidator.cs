// Stand-in for Unity IAP's UnityEngine.Purchasing.Security receipt validation (SDK not available): with no
// store keys no receipt can pass, so Validate always throws IAPSecurityException. GooglePlayTangle and
// AppleTangle, normally generated obfuscated keys, hold no key data here.
using System;

namespace UnityEngine.Purchasing.Security
{
	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	public class CrossPlatformValidator
	{
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
		{
		}

		public void Validate(string unityIAPReceipt)
		{
			throw new IAPSecurityException("Invalid receipt: no store keys to check it with");
		}
	}

	public class GooglePlayTangle
	{
		public static byte[] Data() { return new byte[0]; }
	}

	public class AppleTangle
	{
		public static byte[] Data() { return new byte[0]; }
	}
}
