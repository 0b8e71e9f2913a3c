/*
 * Builds, for one sink object, a table that maps interface GUIDs to ServiceEntry objects, plus an
 * unmanaged array of those GUIDs. Initialize reflects over the sink's interfaces, caching the
 * result per type under a lock, and keeps only the most derived ones that InterfaceLookup knows.
 * It creates one entry per kept interface and registers it under its own GUID and under each known
 * inherited GUID. Lookups work after Initialize, and Dispose releases the entries and the GUID
 * buffer.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

internal sealed class ServiceContainer : ComArrayBase
{
	private IntPtr guidBuffer;

	private IntPtr[] guidPointers;

	private readonly Dictionary<Guid, ServiceEntry> services = new Dictionary<Guid, ServiceEntry>();

	private static readonly Dictionary<Type, List<Type>> interfaceCache = new Dictionary<Type, List<Type>>();

	public ServiceContainer()
	{
	}

	public IntPtr[] GetGuidPointers()
	{
		return this.guidPointers;
	}

	private void SetGuidPointers(IntPtr[] value)
	{
		this.guidPointers = value;
	}

	public unsafe void Initialize(IComSink sink)
	{
		sink.SetContainer(this);
		Type type = sink.GetType();
		List<Type> interfaces;
		lock (ServiceContainer.interfaceCache)
		{
			if (!ServiceContainer.interfaceCache.TryGetValue(type, out interfaces))
			{
				IEnumerable<Type> implementedInterfaces = type.GetTypeInfo().ImplementedInterfaces;
				interfaces = new List<Type>();
				interfaces.AddRange(implementedInterfaces);
				ServiceContainer.interfaceCache.Add(type, interfaces);
				// Interfaces that InterfaceLookup cannot find are dropped, and so is anything a
				// known interface inherits. For a sink implementing IA that extends IB, both
				// known, only IA remains.
				foreach (Type candidate in implementedInterfaces)
				{
					if (InterfaceLookup.Find(candidate) == null)
					{
						interfaces.Remove(candidate);
					}
					else
					{
						foreach (Type inherited in candidate.GetTypeInfo().ImplementedInterfaces)
						{
							interfaces.Remove(inherited);
						}
					}
				}
			}
		}
		ServiceEntry firstEntry = null;
		foreach (Type current in interfaces)
		{
			ServiceEntry entry = (ServiceEntry)Activator.CreateInstance(InterfaceLookup.Find(current).GetImplementationType());
			entry.Initialize(sink);
			if (firstEntry == null)
			{
				firstEntry = entry;
				// The first entry is also registered under UnknownGuid. Dictionary.Add throws when
				// a GUID is already present, so Initialize runs once per container.
				this.services.Add(CallbackRegistryBase.UnknownGuid, firstEntry);
			}
			this.services.Add(GuidHelper.GetGuid(current), entry);
			foreach (Type inherited in current.GetTypeInfo().ImplementedInterfaces)
			{
				if (InterfaceLookup.Find(inherited) != null && !this.services.ContainsKey(GuidHelper.GetGuid(inherited)))
				{
					this.services.Add(GuidHelper.GetGuid(inherited), entry);
				}
			}
		}
		int count = 0;
		foreach (Guid key in this.services.Keys)
		{
			// The counting loop and the filling loop must skip the same two GUIDs, or the buffer
			// size and the number of writes would disagree.
			if (key != GuidHelper.GetGuid(typeof(IInspectable)) && key != GuidHelper.GetGuid(typeof(ComponentRef)))
			{
				count++;
			}
		}
		this.guidBuffer = Marshal.AllocHGlobal(GuidHelper.SizeOf<Guid>() * count);
		this.SetGuidPointers(new IntPtr[count]);
		int index = 0;
		Guid* guids = (Guid*)(void*)this.guidBuffer;
		foreach (Guid key in this.services.Keys)
		{
			if (!(key == GuidHelper.GetGuid(typeof(IInspectable))) && !(key == GuidHelper.GetGuid(typeof(ComponentRef))))
			{
				guids[index] = key;
				// Each pointer addresses a slot in guidBuffer and stays valid only until Dispose
				// frees that buffer.
				this.GetGuidPointers()[index] = new IntPtr((void*)(guids + index));
				index++;
			}
		}
	}

	internal IntPtr GetServicePointer(Type type)
	{
		return this.GetServicePointerByGuid(GuidHelper.GetGuid(type));
	}

	internal IntPtr GetServicePointerByGuid(Guid guid)
	{
		ServiceEntry entry = this.FindService(guid);
		if (entry != null)
		{
			return entry.GetPointer();
		}
		return IntPtr.Zero;
	}

	internal ServiceEntry FindService(Guid guid)
	{
		ServiceEntry result;
		this.services.TryGetValue(guid, out result);
		return result;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// An entry stored under several GUIDs receives Dispose once per key.
			foreach (ServiceEntry entry in this.services.Values)
			{
				entry.Dispose();
			}
			this.services.Clear();
			if (this.guidBuffer != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(this.guidBuffer);
				this.guidBuffer = IntPtr.Zero;
			}
		}
	}
}
