using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Threading;

using WPFSynPage;

internal partial class Module1
{
	internal enum __enative_startup_state
	{
		__uninitialized,
		__initializing,
		__initialized
	}

	// uint.MaxValue means unset: this program never runs in DllMain.
	internal static uint __native_dllmain_reason = uint.MaxValue;

	internal static uint __native_vcclrit_reason = uint.MaxValue;

	internal static __enative_startup_state __native_startup_state;

	// Whether the per-process start-up is done, whether the native start-up is done, and whether this
	// module did the native start-up, so that CleanupDefaultDomain runs _cexit.
	[FixedAddressValueType]
	internal static bool perProcessInitialized;

	[FixedAddressValueType]
	internal static bool nativeInitialized;

	[FixedAddressValueType]
	internal static bool didNativeStartup;

	// The users of the module: Initialize raises it, Cleanup and OnDomainUnload lower it.
	[FixedAddressValueType]
	internal static int ci;

	// The process exit list: its capacity, and its begin and end pointers, both kept encoded.
	[FixedAddressValueType]
	internal static uint __exit_list_size;

	[FixedAddressValueType]
	internal static unsafe void* __onexitbegin_m;

	[FixedAddressValueType]
	internal static unsafe void* __onexitend_m;

	// The module's initialisers: the native path sets up the process exit list, the per-process
	// path registers the exit-time destructors of the static objects.
	internal static Func<int>[] nativeInitializers = { _initatexit_m };

	internal static Action[] perProcessInitializers = { RegisterFirstStaticCleanup, RegisterSecondStaticCleanup };

	// The module's static objects, destroyed at exit by mz and nf.
	[FixedAddressValueType]
	internal static SynDevice staticSynDevice;

	[FixedAddressValueType]
	internal static ATL.CRegKey staticRegKey;

	internal static bool HasPerProcessInitializers()
	{
		return perProcessInitializers.Length != 0;
	}

	internal static bool HasNativeInitializers()
	{
		return nativeInitializers.Length != 0;
	}

	internal static void InitializeNativeAndPerProcess()
	{
		if (NeedsInitialization())
		{
			if (HasNativeInitializers() && !nativeInitialized && __native_startup_state == __enative_startup_state.__uninitialized)
			{
				__native_startup_state = __enative_startup_state.__initializing;
				foreach (Func<int> initializer in nativeInitializers)
				{
					initializer();
				}
				__native_startup_state = __enative_startup_state.__initialized;
				nativeInitialized = true;
				didNativeStartup = true;
			}
			if (HasPerProcessInitializers() && !perProcessInitialized)
			{
				foreach (Action initializer in perProcessInitializers)
				{
					initializer();
				}
				perProcessInitialized = true;
			}
		}
	}

	internal static unsafe void RunInitializationStages(b.LanguageSupport* t)
	{
		InitializeDefaultDomain(t);
		SetHandleTarget((d*)t, "The C++ module failed to load during appdomain initialization.\n");
		ResetDomainUnloadEnabled();
		ResetDomainUnloadHandled();
		ResetInitializedFlag();
		ResetInitStateA();
		ResetInitStateB();
		ResetInitStateC();
		ResetInitStateD();
		_initatexit_app_domain();
		RegisterUnloadEvents(t);
		domainUnloadEnabled = 1;
		isInitialized = true;
	}

	internal static unsafe void UninitializeDefaultDomain()
	{
		CleanupDefaultDomain(null);
	}

	internal static unsafe void jz(object obj)
	{
		lockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(obj)).ToPointer();
	}

	internal static object ka()
	{
		ValueType handle = GetLockHandle();
		return (handle != null) ? ((GCHandle)handle).Target : null;
	}

	internal static unsafe void kb()
	{
		((GCHandle)GetLockHandle()).Free();
		lockHandle = null;
	}

	internal static unsafe int _atexit_m(delegate*<void> func)
	{
		int result = -1;
		if (EnterLock())
		{
			try
			{
				if (__onexitbegin_m != null)
				{
					void** begin = (void**)_decode_pointer(__onexitbegin_m);
					void** end = (void**)_decode_pointer(__onexitend_m);
					if ((uint)(end - begin) == __exit_list_size)
					{
						// A full list doubles; the entries keep their order.
						begin = (void**)Marshal.ReAllocHGlobal((IntPtr)begin, (IntPtr)(__exit_list_size * 2 * sizeof(void*))).ToPointer();
						end = begin + __exit_list_size;
						__onexitbegin_m = _encode_pointer(begin);
						__exit_list_size *= 2;
					}
					*end = _encode_pointer(func);
					__onexitend_m = _encode_pointer(end + 1);
					result = 0;
				}
			}
			catch (OutOfMemoryException)
			{
				// The list could not grow, and stays as it was.
			}
			finally
			{
				ExitLock();
			}
		}
		return result;
	}

	internal static unsafe void _exit_callback()
	{
		RunExitList(ref __onexitbegin_m, ref __onexitend_m, ref __exit_list_size);
	}

	internal static unsafe void _app_exit_callback()
	{
		RunExitList(ref __onexitbegin_app_domain, ref __onexitend_app_domain, ref __exit_list_size_app_domain);
	}

	// Runs an exit list last-registered-first, each entry once, frees it and gives back the lock
	// reference that its _initatexit took.
	internal static unsafe void RunExitList(ref void* encodedBegin, ref void* encodedEnd, ref uint size)
	{
		if (encodedBegin != null)
		{
			void** begin = (void**)_decode_pointer(encodedBegin);
			for (void** end = (void**)_decode_pointer(encodedEnd); --end >= begin; )
			{
				((delegate*<void>)_decode_pointer(*end))();
			}
			Marshal.FreeHGlobal((IntPtr)begin);
			encodedBegin = null;
			encodedEnd = null;
			size = 0u;
			ReleaseLockReference();
		}
	}

	internal static unsafe void DestroySynDevice(SynDevice* t)
	{
		// The held device at offset 4, if any, is given back through IUnknown's Release, the
		// third slot of its vtable.
		uint num = (uint)(*(int*)((byte*)t + 4));
		if (num != 0)
		{
			IUnknown* device = (IUnknown*)num;
			((delegate* unmanaged[Stdcall]<IUnknown*, uint>)(*(void***)device)[2])(device);
		}
	}

	internal static unsafe void mz()
	{
		fixed (SynDevice* device = &staticSynDevice)
		{
			DestroySynDevice(device);
		}
	}

	internal static unsafe void nf()
	{
		fixed (ATL.CRegKey* key = &staticRegKey)
		{
			CloseRegistryKey(key);
		}
	}

	[STAThread]
	internal static unsafe int Main()
	{
		// The module starts as a C++ module's start-up does it; it shuts down through the unload
		// events that Initialize registers.
		b.LanguageSupport languageSupport;
		ConstructLanguageSupport(&languageSupport);
		try
		{
			Initialize(&languageSupport);
		}
		finally
		{
			DestroyLanguageSupport(&languageSupport);
		}
		HostPage();
		return 0;
	}

	internal static void HostPage()
	{
		Globals.gwcForcePage = new MainPage();
		HwndSourceParameters parameters = new HwndSourceParameters("Page", 800, 600);
		parameters.WindowStyle = 0x10CF0000; // WS_OVERLAPPEDWINDOW | WS_VISIBLE
		Globals.gHwndSource = new HwndSource(parameters);
		Globals.gHwndSource.AddHook(new HwndSourceHook(WPFHwndSourceHook));
		Globals.gHwndSource.RootVisual = Globals.gwcForcePage;
		// Closing the window disposes the source, which ends the dispatcher.
		Globals.gHwndSource.Disposed += (sender, e) => Dispatcher.ExitAllFrames();
		Dispatcher.Run();
	}
}
