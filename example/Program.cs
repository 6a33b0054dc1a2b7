/*
 * Exercises the remoting registry from start to end. It first hooks the domain's AssemblyResolve
 * event once, guarded by a static flag, so failed loads go to the registry's resolver and are
 * logged. It then fills one registry with service, client, property, channel, provider-group and
 * well-known entries, plus lease and custom-error settings, and prints each list back. Finally it
 * prints the results of the name and type-cache helpers, encrypts two zero blocks with a cipher
 * the cache configures, and reports whether the shared settings object is synchronized.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Security.Cryptography;

namespace App.Remoting.Example
{
	internal static class Program
	{
		private static void Main()
		{
			// The static flag stops a later pass from attaching a second handler, which would
			// resolve and log every request twice.
			if (!RemotingRegistry.AssemblyResolveHooked)
			{
				RemotingRegistry.AssemblyResolveHooked = true;
				AppDomain.CurrentDomain.AssemblyResolve += delegate (object sender, ResolveEventArgs args)
				{
					Assembly found;
					// The sender is passed through unchanged; the resolver casts it to AppDomain,
					// as the tests show by expecting InvalidCastException for any other sender.
					bool resolved = RemotingRegistry.TryResolveAssembly(sender, args, out found);
					Console.WriteLine("resolving " + args.Name + ": " + (resolved ? found.FullName : "not loaded"));
					// found is null when nothing matched, and returning null lets the runtime fail
					// the load in its usual way.
					return found;
				};
			}
			try
			{
				// If neither normal probing nor the handler above yields this assembly, Load
				// throws FileNotFoundException, which is caught below.
				Assembly.Load("Missing.Plugin");
			}
			catch (FileNotFoundException)
			{
				Console.WriteLine("Missing.Plugin cannot be loaded");
			}

			RemotingRegistry registry = new RemotingRegistry();
			registry.ApplicationName = "Example";
			registry.AddServiceEntry("Calc", "CalcLib", "calc.rem", null);
			// Adding the same entry again yields a second, separate entry, so the loop below
			// prints Calc twice.
			registry.AddServiceEntry("Calc", "CalcLib", "calc.rem", null);
			registry.AddClientEntry("Clock", "ClockLib", "tcp://localhost:8085/clock.rem", "tcp");
			registry.AddPropertyEntry("timeout", "30");
			// The registry keeps this list instance itself rather than a copy, as the tests check
			// with Assert.Same.
			registry.AddChannelEntry("tcp", "TcpChannel", new ArrayList());
			RemotingRegistry.ProviderGroup group = registry.AddProviderGroup("formatters");
			group.AddSinkEntry("binary", "full", "typeFilterLevel");
			group.AddChannelEntry("http", "HttpChannel", null);
			// Well-known services go into WellKnownServices and not WellKnownEntries, so the
			// WellKnownEntries count printed later stays zero.
			registry.AddWellKnownService("calc", "Calc", null, "calc.rem", WellKnownObjectMode.Singleton);
			// Assigning LeaseTime and LeaseManagerPollTime raises their Set flags, while
			// renew-on-call and sponsorship are never assigned, so their flags print False.
			registry.LifetimeSettings = new RemotingRegistry.LifetimeEntry();
			registry.LifetimeSettings.LeaseTime = TimeSpan.FromMinutes(5);
			registry.LifetimeSettings.LeaseManagerPollTime = TimeSpan.FromSeconds(10);
			registry.ErrorsMode = new RemotingRegistry.CustomErrorsSetting(CustomErrorsModes.RemoteOnly);

			foreach (RemotingRegistry.ServiceEntry service in registry.ServiceEntries)
			{
				Console.WriteLine("service: " + service.TypeName + ", " + service.AssemblyName + " at " + service.ObjectUri);
			}
			foreach (RemotingRegistry.ClientEntry client in registry.ClientEntries)
			{
				Console.WriteLine("client: " + client.TypeName + " at " + client.ObjectUrl + " over " + client.ChannelName);
			}
			foreach (RemotingRegistry.PropertyEntry property in registry.PropertyEntries)
			{
				Console.WriteLine("property: " + property.Name + " = " + property.Value);
			}
			foreach (RemotingRegistry.ChannelEntry channel in registry.ChannelEntries)
			{
				Console.WriteLine("channel: " + channel.Name + " (" + channel.TypeName + ")");
			}
			foreach (RemotingRegistry.ProviderGroup provider in registry.ProviderGroups)
			{
				Console.WriteLine("provider group " + provider.GroupName + ": " + provider.SinkEntries.Count + " sink(s), " + provider.ChannelEntries.Count + " channel(s)");
			}
			foreach (RemotingRegistry.WellKnownServiceEntry wellKnown in registry.WellKnownServices)
			{
				Console.WriteLine("well-known service: " + wellKnown.Name + " at " + wellKnown.ObjectUri + " as " + wellKnown.Mode);
			}
			Console.WriteLine("well-known entries: " + registry.WellKnownEntries.Count);
			RemotingRegistry.LifetimeEntry lifetime = registry.LifetimeSettings;
			Console.WriteLine("lease time: " + lifetime.LeaseTime + " (set: " + lifetime.LeaseTimeSet + "), poll time: " + lifetime.LeaseManagerPollTime + " (set: " + lifetime.PollTimeSet + "), renew on call set: " + lifetime.RenewOnCallSet + ", sponsorship set: " + lifetime.SponsorshipSet);
			Console.WriteLine("custom errors: " + registry.ErrorsMode.Mode);

			Console.WriteLine("BuildName(): \"" + RemotingRegistry.BuildName() + "\"");
			Console.WriteLine("GetDefaultName(): \"" + AssemblyTypeCache.GetDefaultName() + "\"");
			Console.WriteLine("IsUncachedType(\"text\"): " + AssemblyTypeCache.IsUncachedType("text"));
			Console.WriteLine("IsUncachedType(null): " + AssemblyTypeCache.IsUncachedType(null));

			using (RijndaelManaged cipher = new RijndaelManaged())
			{
				// The 16-byte key is also used as the IV, which matches Rijndael's 16-byte block.
				AssemblyTypeCache.ConfigureCipher(cipher, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 });
				// 32 zero bytes are exactly two blocks, and because no padding block is added the
				// output is also 32 bytes.
				byte[] encrypted = cipher.CreateEncryptor().TransformFinalBlock(new byte[32], 0, 32);
				Console.WriteLine("two blocks encrypted: " + BitConverter.ToString(encrypted));
			}

			Console.WriteLine("AppSettings.Default synchronized: " + AppSettings.Default.IsSynchronized);
		}
	}
}
