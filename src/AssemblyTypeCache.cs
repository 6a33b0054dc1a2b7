/*
 * Keeps a shared, lock-guarded map from each Assembly to a table of types, creating an empty table
 * the first time an assembly is seen, and separately sets up a Rijndael cipher from a key supplied
 * by the caller.
 */
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Security.Cryptography;

namespace App.Remoting
{
	public class AssemblyTypeCache
	{
		private static readonly HybridDictionary Cache = new HybridDictionary(3);

		internal static string GetDefaultName()
		{
			return StringDecoder.DecodeString(2, null, 1028125038, null);
		}

		internal static bool IsUncachedType(object value)
		{
			// A null value has no type to look up, so it is reported as not uncached.
			if (value == null)
			{
				return false;
			}
			Type type = value.GetType();
			Assembly assembly = type.Assembly;
			HybridDictionary typeTable;
			lock (Cache)
			{
				typeTable = (HybridDictionary)Cache[assembly];
			}
			// The first lookup for an assembly creates an empty table for it and stores it.
			if (typeTable == null)
			{
				typeTable = new HybridDictionary();
				lock (Cache)
				{
					Cache[assembly] = typeTable;
				}
			}
			return !typeTable.Contains(type);
		}

		internal static void ConfigureCipher(RijndaelManaged cipher, byte[] key)
		{
			cipher.Key = key;
			cipher.IV = key;
			cipher.Mode = CipherMode.CBC;
			// With no padding, data passed through this cipher must already be a whole number of
			// blocks.
			cipher.Padding = PaddingMode.None;
		}
	}
}
