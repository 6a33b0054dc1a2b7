/*
 * Collects remoting configuration in memory. One RemotingRegistry instance holds untyped
 * ArrayLists of channel, service, client, property, provider-group and well-known-service records.
 * Each Add method builds a nested record from its arguments and appends it with no null or
 * duplicate checks. Provider groups are handed back to the caller so that sinks and channels can
 * be attached to the object already stored in the list. Lease settings record which values were
 * explicitly assigned, and assembly resolution is passed on to AssemblyResolver.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;

namespace App.Remoting
{
	internal sealed class RemotingRegistry
	{
		/// <summary>
		/// Starts false for each new instance.
		/// </summary>
		internal bool IsInitialized;

		/// <summary>
		/// Static and volatile, so every instance shares one value and a write on one thread is
		/// seen by reads on other threads without a lock.
		/// </summary>
		internal static volatile bool AssemblyResolveHooked;

		internal string ApplicationName;

		internal LifetimeEntry LifetimeSettings;

		internal CustomErrorsSetting ErrorsMode;

		/// <summary>
		/// Each list is created empty at construction, so callers can append without a null check;
		/// records are kept by reference in insertion order.
		/// </summary>
		internal ArrayList ChannelEntries = new ArrayList();

		internal ArrayList ServiceEntries = new ArrayList();

		internal ArrayList ClientEntries = new ArrayList();

		internal ArrayList PropertyEntries = new ArrayList();

		internal ArrayList ProviderGroups = new ArrayList();

		/// <summary>
		/// AddWellKnownService appends to WellKnownServices below, not to this list.
		/// </summary>
		internal ArrayList WellKnownEntries = new ArrayList();

		internal ArrayList WellKnownServices = new ArrayList();

		internal static string BuildName()
		{
			// The result is the resolver's label followed by a suffix produced by StringDecoder.
			return AssemblyResolver.GetLabel() + StringDecoder.DecodeString(5, null, 1028125036, null);
		}

		internal void AddServiceEntry(string typeName, string assemblyName, string objectUri, string contextName)
		{
			ServiceEntries.Add(new ServiceEntry(typeName, assemblyName, objectUri, contextName));
		}

		internal void AddClientEntry(string typeName, string assemblyName, string objectUrl, string channelName)
		{
			ClientEntries.Add(new ClientEntry(typeName, assemblyName, objectUrl, channelName));
		}

		internal void AddPropertyEntry(string name, string value)
		{
			PropertyEntries.Add(new PropertyEntry(name, value));
		}

		internal ProviderGroup AddProviderGroup(string groupName)
		{
			ProviderGroup group = new ProviderGroup(groupName);
			// The same object is stored and returned, so sinks and channels added through the
			// returned group show up in ProviderGroups with no further call.
			ProviderGroups.Add(group);
			return group;
		}

		internal void AddChannelEntry(string name, string typeName, ArrayList sinks)
		{
			ChannelEntries.Add(new ChannelEntry(name, typeName, sinks));
		}

		/// <summary>
		/// Tries only AssemblyResolver; sender must be an AppDomain or the cast
		/// throws InvalidCastException.
		/// </summary>
		internal static bool TryResolveAssembly(object sender, ResolveEventArgs args, out Assembly assembly)
		{
			if (AssemblyResolver.TryResolveAssembly(args, out assembly, (AppDomain)sender))
			{
				return true;
			}
			// The out value is cleared here so it is null after every failed lookup, whatever the
			// resolver left in it.
			assembly = null;
			return false;
		}

		internal WellKnownServiceEntry AddWellKnownService(string name, string typeName, ArrayList sinks, string objectUri, WellKnownObjectMode mode)
		{
			// The entry is a ChannelEntry subtype, so besides its URI and mode it carries a name,
			// a type name and a sink list.
			WellKnownServiceEntry entry = new WellKnownServiceEntry(name, typeName, sinks, objectUri, mode);
			WellKnownServices.Add(entry);
			return entry;
		}

		/// <summary>
		/// Holds one channel's name, type and property table. IsEnabled starts false and both lists
		/// start empty. The Hashtable is kept by reference, so later changes the caller makes to it
		/// show through.
		/// </summary>
		internal sealed class ChannelConfig
		{
			internal string ChannelName;

			internal string ChannelType;

			internal Hashtable ChannelProperties;

			internal bool IsEnabled;

			internal ArrayList SinkProviders = new ArrayList();

			internal ArrayList ClientSinks = new ArrayList();

			internal ChannelConfig(string channelName, string channelType, Hashtable channelProperties)
			{
				ChannelName = channelName;
				ChannelType = channelType;
				ChannelProperties = channelProperties;
			}
		}

		internal sealed class SinkEntry
		{
			internal string SinkName;

			internal string SinkValue;

			internal string SinkKey;

			internal SinkEntry(string sinkName, string sinkValue, string sinkKey)
			{
				SinkName = sinkName;
				SinkValue = sinkValue;
				SinkKey = sinkKey;
			}
		}

		internal sealed class SinkProperties
		{
			internal string PropertyName;

			internal string PropertyType;

			internal Hashtable PropertyValues;

			internal SinkProperties(string propertyName, string propertyType, Hashtable propertyValues)
			{
				PropertyName = propertyName;
				PropertyType = propertyType;
				PropertyValues = propertyValues;
			}
		}

		internal sealed class ServiceEntry
		{
			internal string TypeName;

			internal string AssemblyName;

			internal string ObjectUri;

			internal string ContextName;

			internal ServiceEntry(string typeName, string assemblyName, string objectUri, string contextName)
			{
				TypeName = typeName;
				AssemblyName = assemblyName;
				ObjectUri = objectUri;
				ContextName = contextName;
			}

			/// <summary>
			/// A shared holder for three lease times, reused by LifetimeEntry.
			/// </summary>
			internal sealed class LeaseTimeValues
			{
				internal TimeSpan LeaseTime;

				internal TimeSpan RenewOnCallTime;

				internal TimeSpan SponsorshipTimeout;
			}
		}

		internal sealed class CustomErrorsSetting
		{
			internal CustomErrorsModes Mode;

			internal CustomErrorsSetting(CustomErrorsModes mode)
			{
				Mode = mode;
			}
		}

		internal sealed class ClientEntry
		{
			internal string TypeName;

			internal string AssemblyName;

			internal string ObjectUrl;

			internal string ChannelName;

			internal ClientEntry(string typeName, string assemblyName, string objectUrl, string channelName)
			{
				TypeName = typeName;
				AssemblyName = assemblyName;
				ObjectUrl = objectUrl;
				ChannelName = channelName;
			}
		}

		/// <summary>
		/// Each setter stores its value and raises a matching flag, so a consumer can tell an
		/// explicit value from the default. For example, setting LeaseTime to TimeSpan.Zero leaves
		/// the value equal to its default but makes LeaseTimeSet true. No member here resets a flag
		/// to false.
		/// </summary>
		internal sealed class LifetimeEntry
		{
			internal bool LeaseTimeSet;

			internal bool RenewOnCallSet;

			internal bool PollTimeSet;

			internal bool SponsorshipSet;

			/// <summary>
			/// Poll time is kept in its own field because LeaseTimeValues has no slot for it.
			/// </summary>
			private TimeSpan pollTime;

			/// <summary>
			/// A new holder is created for each instance, so two LifetimeEntry objects never share
			/// lease values.
			/// </summary>
			private ServiceEntry.LeaseTimeValues values = new ServiceEntry.LeaseTimeValues();

			internal TimeSpan LeaseTime
			{
				get
				{
					return values.LeaseTime;
				}
				set
				{
					values.LeaseTime = value;
					LeaseTimeSet = true;
				}
			}

			internal TimeSpan RenewOnCallTime
			{
				get
				{
					return values.RenewOnCallTime;
				}
				set
				{
					values.RenewOnCallTime = value;
					RenewOnCallSet = true;
				}
			}

			internal TimeSpan LeaseManagerPollTime
			{
				get
				{
					return pollTime;
				}
				set
				{
					pollTime = value;
					PollTimeSet = true;
				}
			}

			internal TimeSpan SponsorshipTimeout
			{
				get
				{
					return values.SponsorshipTimeout;
				}
				set
				{
					values.SponsorshipTimeout = value;
					SponsorshipSet = true;
				}
			}
		}

		internal sealed class PropertyEntry
		{
			internal string Name;

			internal string Value;

			public PropertyEntry(string name, string value)
			{
				Name = name;
				Value = value;
			}
		}

		internal sealed class ProviderGroup
		{
			internal string GroupName;

			internal ArrayList SinkEntries = new ArrayList();

			internal ArrayList ChannelEntries = new ArrayList();

			internal ProviderGroup(string groupName)
			{
				GroupName = groupName;
			}

			internal void AddSinkEntry(string sinkName, string sinkValue, string sinkKey)
			{
				SinkEntries.Add(new SinkEntry(sinkName, sinkValue, sinkKey));
			}

			/// <summary>
			/// Appends to this group's own ChannelEntries, which is separate from the
			/// registry-level list of the same name.
			/// </summary>
			internal void AddChannelEntry(string name, string typeName, ArrayList sinks)
			{
				ChannelEntries.Add(new ChannelEntry(name, typeName, sinks));
			}
		}

		internal sealed class WellKnownServiceEntry : ChannelEntry
		{
			internal string ObjectUri;

			internal WellKnownObjectMode Mode;

			internal WellKnownServiceEntry(string name, string typeName, ArrayList sinks, string objectUri, WellKnownObjectMode mode)
				: base(name, typeName, sinks)
			{
				ObjectUri = objectUri;
				Mode = mode;
			}
		}

		internal sealed class ChannelSinkEntry
		{
			internal string ChannelName;

			internal string ClassName;

			internal Hashtable Properties;

			/// <summary>
			/// Set once by the constructor and taken exactly as given.
			/// </summary>
			internal bool IsServer;

			internal ArrayList SinkProviders = new ArrayList();

			internal ChannelSinkEntry(string channelName, string className, Hashtable properties, bool isServer)
			{
				ChannelName = channelName;
				ClassName = className;
				Properties = properties;
				IsServer = isServer;
			}
		}

		internal class ChannelEntry
		{
			internal string Name;

			internal string TypeName;

			/// <summary>
			/// Kept by reference, not copied, so the caller's list and this entry see the same
			/// sinks.
			/// </summary>
			internal ArrayList Sinks;

			internal ChannelEntry(string name, string typeName, ArrayList sinks)
			{
				Name = name;
				TypeName = typeName;
				Sinks = sinks;
			}

			/// <summary>
			/// Both arrays stay null until they are assigned; nothing here allocates them.
			/// </summary>
			internal sealed class PortSettings
			{
				internal int[] ListenPorts;

				internal int[] ClientPorts;
			}
		}

		/// <summary>
		/// Auto layout lets the runtime choose the field order, so this struct has no fixed memory
		/// layout for interop.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		internal struct EntryHolder
		{
			internal object Value;
		}
	}
}
