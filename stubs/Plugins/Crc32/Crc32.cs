// Stand-in for the DamienG Crc32 plug-in, handed on to System.IO.Hashing.Crc32
namespace DamienG.Security.Cryptography
{
	public class Crc32
	{
		public static uint Compute(byte[] buffer)
		{
			return System.IO.Hashing.Crc32.HashToUInt32(buffer);
		}
	}
}
