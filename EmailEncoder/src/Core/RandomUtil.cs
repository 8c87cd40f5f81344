using System;
using System.Security.Cryptography;

namespace EmailEncoder.Core
{
	public static class RandomUtil
	{
		private static readonly RandomNumberGenerator Generator = new RNGCryptoServiceProvider();

		/// <summary>
		/// A random number from 0 up to, but not including, max.
		/// </summary>
		public static int GetRandomInt32(int max)
		{
			byte[] bytes = new byte[4];
			lock (Generator)
			{
				Generator.GetBytes(bytes);
			}
			return (int) (BitConverter.ToUInt32(bytes, 0) % (uint) max);
		}
	}
}
