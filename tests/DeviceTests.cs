using System;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class DeviceTests
{
	delegate uint ReleaseMethod(IntPtr self);

	internal static int Releases;

	static readonly ReleaseMethod release = self => (uint)++Releases;

	// A device object below 2 GB whose IUnknown Release counts its calls.
	internal static IUnknown* FakeDevice()
	{
		IntPtr* vtable = (IntPtr*)Module1.@new(24);
		vtable[2] = Marshal.GetFunctionPointerForDelegate(release);
		IntPtr* device = (IntPtr*)Module1.@new(8);
		*device = (IntPtr)vtable;
		return (IUnknown*)device;
	}
}
