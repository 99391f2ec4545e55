// Stand-in for the xxHash plug-in (32-bit xxHash), handed on to System.IO.Hashing.XxHash32
using System;
using System.IO.Hashing;

public class xxHash
{
	public static uint CalculateHash(byte[] buf, int len = -1, uint seed = 0)
	{
		return XxHash32.HashToUInt32(new ReadOnlySpan<byte>(buf, 0, len == -1 ? buf.Length : len), unchecked((int)seed));
	}
}
