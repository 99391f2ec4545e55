using System.Security.Cryptography;
using System.Text;

// Checks a text against the hex MD5 digest it should have.
public static class NodeJS
{
	public static bool Test(string text, string md5Hex)
	{
		using (MD5 md5 = MD5.Create())
		{
			StringBuilder hex = new StringBuilder();
			foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
				hex.Append(b.ToString("x2"));
			return hex.ToString() == md5Hex;
		}
	}
}
