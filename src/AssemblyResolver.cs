using System;
using System.Reflection;

namespace App.Remoting
{
	internal static class AssemblyResolver
	{
		internal static string GetLabel()
		{
			return AppDomain.CurrentDomain.FriendlyName;
		}

		/// <summary>
		/// Looks among the domain's loaded assemblies: a full-name match wins, else the first one
		/// with the requested simple name, so a request for another version gets the loaded one.
		/// </summary>
		internal static bool TryResolveAssembly(ResolveEventArgs args, out Assembly assembly, AppDomain domain)
		{
			string simpleName = new AssemblyName(args.Name).Name;
			assembly = null;
			foreach (Assembly loaded in domain.GetAssemblies())
			{
				if (loaded.FullName == args.Name)
				{
					assembly = loaded;
					return true;
				}
				if (assembly == null && loaded.GetName().Name == simpleName)
				{
					assembly = loaded;
				}
			}
			return assembly != null;
		}
	}
}
