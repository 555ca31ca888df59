/*
 * Builds raw device, vtable and event objects on the module's heap or the stack and calls
 * Module1's device functions on them at the offsets SynDevice describes, checking reference
 * counting, interface lookup and the dummy calls.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Xunit;

public unsafe class DeviceTests
{
	delegate uint ReleaseMethod(IntPtr self);

	internal static int Releases;

	/// <summary>
	/// Kept in a static field so the delegate stays alive while its function pointer sits in a
	/// vtable; each call returns the new total.
	/// </summary>
	static readonly ReleaseMethod release = self => (uint)++Releases;

	// A device object below 2 GB whose IUnknown Release counts its calls.
	internal static IUnknown* FakeDevice()
	{
		// Only slot 2, Release, is filled, and the device's first field points at this table.
		IntPtr* vtable = (IntPtr*)Module1.@new(24);
		vtable[2] = Marshal.GetFunctionPointerForDelegate(release);
		IntPtr* device = (IntPtr*)Module1.@new(8);
		*device = (IntPtr)vtable;
		return (IUnknown*)device;
	}

	[Fact]
	public void EventSinkCountsReferencesAndTheLastReleaseDestroysTheDevice()
	{
		byte* device = (byte*)Module1.@new(24);
		*(int*)(device + 4) = (int)FakeDevice();
		*(int*)(device + 20) = 0;
		SynDevice* events = (SynDevice*)(device + 8);
		// Notifications and data are accepted with 0; the count at byte 20 starts at 0, so the
		// first AddRef returns 1.
		Assert.Equal(0, Module1.SynDeviceHandleNotification(events, 5));
		Assert.Equal(0, Module1.SynDeviceHandleData(events, 1, 0, null));
		Assert.Equal(0, Module1.HandleNotification(null, 5));
		Assert.Equal(1u, Module1.SynDeviceAddRef(events));
		Assert.Equal(2u, Module1.SynDeviceAddRef(events));
		int releases = Releases;
		// Going from 2 to 1 leaves the held device alone; only reaching 0 releases it, once, and
		// frees the object.
		Assert.Equal(1u, Module1.SynDeviceRelease(events));
		Assert.Equal(releases, Releases);
		Assert.Equal(0u, Module1.SynDeviceRelease(events));
		Assert.Equal(releases + 1, Releases);
		// The object went back to the heap, which gives it out again.
		Assert.Equal((IntPtr)device, (IntPtr)Module1.@new(24));
		// Two threads that take and give back references leave the count as it was.
		*(int*)(device + 4) = 0;
		*(int*)(device + 20) = 1 << 24;
		// A starting count of 1 << 24 and no held device keep every racing release far above zero,
		// so only the atomicity of the count is tested.
		Action pairs = () => { for (int i = 0; i < 1000000; i++) { Module1.SynDeviceAddRef(events); Module1.SynDeviceRelease(events); } };
		Task other = Task.Run(pairs);
		pairs();
		other.Wait();
		Assert.Equal(1 << 24, *(int*)(device + 20));
	}

	[Fact]
	public void DeviceInterfaceIsTheHeldOneElseTheEmbeddedOne()
	{
		byte* device = stackalloc byte[24];
		*(int*)(device + 4) = 0;
		Assert.Equal((IntPtr)(device + 16), (IntPtr)Module1.SynDeviceGetInterface((SynDevice*)device));
		*(int*)(device + 4) = 0x5000;
		Assert.Equal((IntPtr)0x5000, (IntPtr)Module1.SynDeviceGetInterface((SynDevice*)device));
	}

	[Fact]
	public void EveryDummyCallFailsButAddRefAndRelease()
	{
		foreach (MethodInfo method in typeof(Module1).GetMethods(BindingFlags.Static | BindingFlags.NonPublic))
		{
			if (method.Name.StartsWith("DummyDevice") || method.Name.StartsWith("DummyPacket"))
			{
				// Pointer parameters get null and value parameters their default; AddRef and
				// Release answer 1, every other call the one failure value.
				object[] arguments = Array.ConvertAll(method.GetParameters(), p => p.ParameterType.IsPointer ? null : Activator.CreateInstance(p.ParameterType));
				object expected = method.Name.EndsWith("AddRef") || method.Name.EndsWith("Release") ? (object)1u : -2147418113;
				Assert.Equal(expected, method.Invoke(null, arguments));
			}
		}
	}
}
