/*
 * Hashes a string's UTF-8 bytes with SHA-1 and returns the 20-byte digest as a 40-character
 * lowercase hex string.
 */
using System.Security.Cryptography;
using System.Text;

namespace Syvelix {
	public static class SHA1Util {
		public static string SHA1HashStringForUTF8String(string s)
		{
		    byte[] bytes = Encoding.UTF8.GetBytes(s);
		
		    using (var sha1 = SHA1.Create()) {
		    	byte[] hashBytes = sha1.ComputeHash(bytes);
		
		    	return HexStringFromBytes(hashBytes);
		    }
		}
		
		public static string HexStringFromBytes(byte[] bytes)
		{
			StringBuilder sb = new StringBuilder();
			foreach (byte b in bytes)
			{
				// "x2" writes two lowercase hex digits per byte and pads with a leading zero, so
				// 10 becomes "0a".
				var hex = b.ToString("x2");
				sb.Append(hex);
			}
			return sb.ToString();
		}
	}
}
