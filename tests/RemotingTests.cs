/*
 * Unit tests that fix the observable rules of the remoting helpers. Each Add call on the registry
 * or on a provider group appends a new entry to its own list. Lifetime settings record which
 * values were assigned. The resolver matches loaded assemblies by simple name and casts its sender
 * to AppDomain. Further tests pin the cipher setup, the null-only false case of IsUncachedType,
 * and that AppSettings.Default is a single synchronized instance.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.Remoting;
using System.Security.Cryptography;
using Xunit;

namespace App.Remoting.Tests
{
	public class RemotingTests
	{
		[Fact]
		public void RegistryKeepsEveryEntryInItsList()
		{
			RemotingRegistry registry = new RemotingRegistry();
			registry.AddServiceEntry("T", "A", "uri", "ctx");
			registry.AddServiceEntry("T", "A", "uri", "ctx");
			registry.AddClientEntry("CT", "CA", "tcp://localhost/x", "chan");
			registry.AddPropertyEntry("name", "value");
			ArrayList sinks = new ArrayList();
			registry.AddChannelEntry("tcp", "TcpChannel", sinks);
			RemotingRegistry.ProviderGroup group = registry.AddProviderGroup("group");
			group.AddSinkEntry("sink", "v", "k");
			group.AddChannelEntry("http", "HttpChannel", null);
			RemotingRegistry.WellKnownServiceEntry service = registry.AddWellKnownService("svc", "ST", null, "svc.rem", WellKnownObjectMode.Singleton);

			Assert.Equal(2, registry.ServiceEntries.Count);
			// Two identical Add calls must give two distinct objects, so deduplication would break
			// this.
			Assert.NotSame(registry.ServiceEntries[0], registry.ServiceEntries[1]);
			Assert.Equal("uri", ((RemotingRegistry.ServiceEntry)registry.ServiceEntries[1]).ObjectUri);
			RemotingRegistry.ClientEntry client = (RemotingRegistry.ClientEntry)Assert.Single(registry.ClientEntries);
			Assert.Equal(new[] { "CT", "CA", "tcp://localhost/x", "chan" }, new[] { client.TypeName, client.AssemblyName, client.ObjectUrl, client.ChannelName });
			RemotingRegistry.PropertyEntry property = (RemotingRegistry.PropertyEntry)Assert.Single(registry.PropertyEntries);
			Assert.Equal("value", property.Value);
			RemotingRegistry.ChannelEntry channel = (RemotingRegistry.ChannelEntry)Assert.Single(registry.ChannelEntries);
			Assert.Equal("tcp", channel.Name);
			Assert.Equal("TcpChannel", channel.TypeName);
			// The sink list is stored by reference, so later changes to it are visible through the
			// channel.
			Assert.Same(sinks, channel.Sinks);
			// AddWellKnownService fills only WellKnownServices, so this list stays empty.
			Assert.Empty(registry.WellKnownEntries);
			Assert.Same(group, Assert.Single(registry.ProviderGroups));
			Assert.Equal("k", ((RemotingRegistry.SinkEntry)Assert.Single(group.SinkEntries)).SinkKey);
			Assert.Equal("http", ((RemotingRegistry.ChannelEntry)Assert.Single(group.ChannelEntries)).Name);
			Assert.Same(service, Assert.Single(registry.WellKnownServices));
			Assert.Equal("svc.rem", service.ObjectUri);
			Assert.Equal(WellKnownObjectMode.Singleton, service.Mode);
		}

		[Fact]
		public void LifetimeSettingsRaiseOnlyTheFlagsOfWhatWasSet()
		{
			RemotingRegistry.LifetimeEntry settings = new RemotingRegistry.LifetimeEntry();
			// Zero still counts as set, because the flag tracks assignment and not a non-default
			// value.
			settings.LeaseTime = TimeSpan.Zero;
			settings.LeaseManagerPollTime = TimeSpan.FromSeconds(5);

			Assert.True(settings.LeaseTimeSet);
			Assert.True(settings.PollTimeSet);
			Assert.Equal(TimeSpan.FromSeconds(5), settings.LeaseManagerPollTime);
			Assert.False(settings.RenewOnCallSet);
			Assert.False(settings.SponsorshipSet);
		}

		[Fact]
		public void BuildNameStartsWithTheDomainLabel()
		{
			// Only the prefix is checked, so whatever BuildName appends after the domain's
			// friendly name may vary.
			Assert.StartsWith(AppDomain.CurrentDomain.FriendlyName, RemotingRegistry.BuildName());
		}

		[Fact]
		public void ResolverFindsLoadedAssembliesBySimpleName()
		{
			Assembly library = typeof(RemotingRegistry).Assembly;
			Assembly found;
			ResolveEventArgs otherVersion = new ResolveEventArgs(library.GetName().Name + ", Version=9.9.9.9");

			Assert.True(RemotingRegistry.TryResolveAssembly(AppDomain.CurrentDomain, otherVersion, out found));
			Assert.Same(library, found);
			// With no match at all the result is false and the out value is null.
			Assert.False(RemotingRegistry.TryResolveAssembly(AppDomain.CurrentDomain, new ResolveEventArgs("No.Such.Assembly"), out found));
			Assert.Null(found);
			// A string sender fails the cast to AppDomain and surfaces as InvalidCastException
			// instead of a false result.
			Assert.Throws<InvalidCastException>(() => RemotingRegistry.TryResolveAssembly("not a domain", otherVersion, out found));
		}

		[Fact]
		public void IsUncachedTypeIsFalseForNullAndTrueForEveryValue()
		{
			Assert.False(AssemblyTypeCache.IsUncachedType(null));
			Assert.True(AssemblyTypeCache.IsUncachedType(42));
			// The same value is checked twice to show that a second call still returns true.
			Assert.True(AssemblyTypeCache.IsUncachedType(42));
		}

		[Fact]
		public void ConfigureCipherUsesTheKeyAsIvWithoutPadding()
		{
			byte[] key = new byte[16];
			for (int i = 0; i < key.Length; i++)
			{
				key[i] = (byte)i;
			}
			using (RijndaelManaged cipher = new RijndaelManaged())
			{
				AssemblyTypeCache.ConfigureCipher(cipher, key);

				Assert.Equal(key, cipher.IV);
				// With PKCS7 padding, 32 input bytes would give 48; getting 32 shows that no
				// padding block is added.
				Assert.Equal(32, cipher.CreateEncryptor().TransformFinalBlock(new byte[32], 0, 32).Length);
				// 20 bytes is not a valid Rijndael key or IV length, so configuring with it
				// throws.
				Assert.Throws<CryptographicException>(() => AssemblyTypeCache.ConfigureCipher(cipher, new byte[20]));
			}
		}

		[Fact]
		public void AppSettingsDefaultIsOneSynchronizedInstance()
		{
			// Both reads return the same object, so Default is one shared instance.
			Assert.Same(AppSettings.Default, AppSettings.Default);
			Assert.True(AppSettings.Default.IsSynchronized);
		}
	}
}
