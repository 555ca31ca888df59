/*
 * Connects the managed start-up and shutdown of a C++ module with native code, and declares the
 * Win32, COM and C runtime entry points the class calls. Initialize takes a count on ci, keeps the
 * current failure message in a GCHandle stored in the first four bytes of the b.LanguageSupport
 * block, and runs the start-up stages. If a stage throws, Cleanup gives the count back and the
 * stored message becomes the text of the InvalidOperationException raised. OnDomainUnload and
 * Cleanup both decrement ci, and only the caller that reaches zero runs UninitializeDefaultDomain.
 * The rest covers exit-list setup under a reference-counted lock, fixed-result COM stubs, a
 * reference-counted device object, and window and dialog procedures.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

internal partial class Module1
{
	/// <summary>
	/// FixedAddressValueType keeps each of these static fields at one address for the life of the
	/// domain, so native code that holds a field's address keeps pointing at the live value.
	/// </summary>
	[FixedAddressValueType]
	internal static int domainUnloadHandled;

	/// <summary>
	/// Each of the four init-state fields has its own Reset method, and every one of those methods
	/// writes b.Progress.State.ineligible.
	/// </summary>
	[FixedAddressValueType]
	internal static b.Progress.State initStateA;

	[FixedAddressValueType]
	internal static bool isInitialized;

	[FixedAddressValueType]
	internal static b.Progress.State initStateB;

	/// <summary>
	/// While this is 0, OnDomainUnload returns at once, without touching ci or domainUnloadHandled.
	/// </summary>
	[FixedAddressValueType]
	internal static int domainUnloadEnabled;

	[FixedAddressValueType]
	internal static b.Progress.State initStateC;

	[FixedAddressValueType]
	internal static b.Progress.State initStateD;

	/// <summary>
	/// Capacity, in entries, of the app-domain exit list. _initatexit_app_domain sets it to 32 when
	/// it allocates a block of that many pointers.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// Holds only the encoded start address from _encode_pointer. _initatexit_app_domain gives this
	/// field and __onexitend_app_domain the same value.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void* __onexitbegin_app_domain;

	[FixedAddressValueType]
	internal static unsafe void* __onexitend_app_domain;

	/// <summary>
	/// Pointer form of a GCHandle. When it is null, GetLockHandle returns null; otherwise
	/// GetLockHandle turns it back into the handle with GCHandle.FromIntPtr.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void* lockHandle;

	/// <summary>
	/// Counts AddLockReference calls not yet matched by ReleaseLockReference. AddLockReference
	/// resets it to 0 when it creates a new lock object, and ReleaseLockReference calls kb when the
	/// count falls to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int lockRefCount;

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[STAThread]
	[SuppressUnmanagedCodeSecurity]
	public static extern uint _wWinMainCRTStartup();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* _getFiberPtrId();

	/// <summary>
	/// Each DllImport in this class sets SetLastError, so Marshal.GetLastWin32Error, read right
	/// after any of these calls, reports the error code that call left.
	/// </summary>
	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _amsg_exit(int p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void __security_init_cookie();

	[DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void Sleep(uint p0);

	[SuppressUnmanagedCodeSecurity]
	public static void ThrowModuleLoadException(string message, Exception innerException)
	{
		// Every module-load failure surfaces as InvalidOperationException. innerException may be
		// null, which is what the two overloads below pass.
		throw new InvalidOperationException(message, innerException);
	}

	[SuppressUnmanagedCodeSecurity]
	public static void ThrowModuleLoadException(string message)
	{
		ThrowModuleLoadException(message, null);
	}

	[SuppressUnmanagedCodeSecurity]
	public static void ThrowModuleLoadFailure()
	{
		ThrowModuleLoadException("The C++ module failed to load.\n", null);
	}

	[SuppressUnmanagedCodeSecurity]
	public static void ThrowCleanupException(Exception innerException, Exception cleanupException)
	{
		// The exception that started the cleanup travels on with the one the cleanup raised, if any.
		throw (cleanupException == null) ? new AggregateException(innerException) : new AggregateException(innerException, cleanupException);
	}

	[SuppressUnmanagedCodeSecurity]
	public static void RegisterDomainUnloadHandler(EventHandler handler)
	{
		// The same handler is added to both events, so it can be called twice in one shutdown. The
		// exchange on domainUnloadHandled in OnDomainUnload limits the teardown to one of those
		// calls.
		AppDomain.CurrentDomain.DomainUnload += handler;
		AppDomain.CurrentDomain.ProcessExit += handler;
	}

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _cexit();

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void terminate();

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* _encode_pointer(void* p0);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* _decode_pointer(void* p0);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* _encoded_null();

	/// <summary>
	/// With ThisCall, p0 is passed as the object pointer. In this and the other ThisCall imports,
	/// p0 is the native object the call acts on.
	/// </summary>
	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe std.i* ConstructString(std.i* p0, std.i* p1);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void DestroyString(std.i* p0);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe sbyte* GetStringData(std.i* p0);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* @new(uint p0);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void delete(void* p0);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void DeleteArray(void* p0);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe std.exception* ConstructException(std.exception* p0, std.exception* p1);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void DestroyException(std.exception* p0);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe std.i* ConstructString(std.i* p0, sbyte* p1);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe std.ap* ConstructWideString(std.ap* p0, char* p1);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void DestroyWideString(std.ap* p0);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe char* GetWideStringData(std.ap* p0);

	[DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int TlsSetValue(uint p0, void* p1);

	[DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* TlsGetValue(uint p0);

	[DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern uint TlsAlloc();

	[DllImport("ole32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int CLSIDFromProgID(char* p0, _GUID* p1);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int EndDialog(HWND__* p0, int p1);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void PostQuitMessage(int p0);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int EndPaint(HWND__* p0, tagPAINTSTRUCT* p1);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe HDC__* BeginPaint(HWND__* p0, tagPAINTSTRUCT* p1);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int DefWindowProcW(HWND__* p0, uint p1, uint p2, int p3);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int DestroyWindow(HWND__* p0);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int SetWindowPos(HWND__* p0, HWND__* p1, int p2, int p3, int p4, int p5, uint p6);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int GetClientRect(HWND__* p0, tagRECT* p1);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int UpdateWindow(HWND__* p0);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int ShowWindow(HWND__* p0, int p1);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe HWND__* CreateWindowExW(uint p0, char* p1, char* p2, uint p3, int p4, int p5, int p6, int p7, HWND__* p8, HMENU__* p9, HINSTANCE__* p10, void* p11);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int ReleaseDC(HWND__* p0, HDC__* p1);

	[DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int GetDeviceCaps(HDC__* p0, int p1);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe HDC__* GetDC(HWND__* p0);

	[DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int ReleaseMutex(void* p0);

	[DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* CreateMutexW(_SECURITY_ATTRIBUTES* p0, int p1, char* p2);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe ushort RegisterClassExW(tagWNDCLASSEXW* p0);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe HICON__* LoadCursorW(HINSTANCE__* p0, char* p1);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe HICON__* LoadIconW(HINSTANCE__* p0, char* p1);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int TranslateAcceleratorW(HWND__* p0, HACCEL__* p1, tagMSG* p2);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe HACCEL__* LoadAcceleratorsW(HINSTANCE__* p0, char* p1);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int SetWindowTextW(HWND__* p0, char* p1);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe HWND__* GetParent(HWND__* p0);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int SendMessageW(HWND__* p0, uint p1, uint p2, int p3);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int TranslateMessage(tagMSG* p0);

	[DllImport("advapi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int RegQueryValueExW(HKEY__* p0, char* p1, uint* p2, uint* p3, byte* p4, uint* p5);

	[DllImport("advapi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int RegOpenKeyExW(HKEY__* p0, char* p1, uint p2, uint p3, HKEY__** p4);

	[DllImport("advapi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int RegCloseKey(HKEY__* p0);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int DispatchMessageW(tagMSG* p0);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int GetMessageW(tagMSG* p0, HWND__* p1, uint p2, uint p3);

	[DllImport("ole32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int CoInitialize(void* p0);

	[DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int CloseHandle(void* p0);

	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int LoadStringW(HINSTANCE__* p0, uint p1, char* p2, int p3);

	[DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

	[DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern uint GetLastError();

	[DllImport("ole32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int CoCreateInstance(_GUID* p0, IUnknown* p1, uint p2, _GUID* p3, void** p4);

	[DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void ReleaseActCtx(void* p0);

	[DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int DeactivateActCtx(uint p0, uint p1);

	[DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int ActivateActCtx(void* p0, uint* p1);

	[DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* CreateActCtxW(tagACTCTXW* p0);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int wcscat_s(char* p0, uint p1, char* p2);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe std.ap* ConcatenateWideString(std.ap* p0, std.ap* p1, char* p2);

	[DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint GetFileAttributesW(char* p0);

	/// <summary>
	/// MarshalAs U2 sends the char as one 16-bit unit, which matches the wide-character argument of
	/// wcsrchr.
	/// </summary>
	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe char* wcsrchr(char* p0, [MarshalAs(UnmanagedType.U2)] char p1);

	[DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint GetModuleFileNameW(HINSTANCE__* p0, char* p1, uint p2);

	[DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int FreeLibrary(HINSTANCE__* p0);

	[DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* GetCurrentProcess();

	[DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe HINSTANCE__* LoadLibraryW(char* p0);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _invalid_parameter_noinfo();

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int __CxxQueryExceptionSize();

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int __CxxDetectRethrow(void* p0);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	/// <summary>
	/// Unlike the other msvcrt imports here, this one is declared StdCall.
	/// </summary>
	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe std.exception* ConstructException(std.exception* p0);

	[DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* LocalFree(void* p0);

	/// <summary>
	/// SynDeviceAddRef and SynDeviceRelease use this import and InterlockedIncrement below to
	/// change the device's reference count atomically.
	/// </summary>
	[DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int InterlockedDecrement(int* p0);

	[DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int InterlockedIncrement(int* p0);

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInitializationBlocked()
	{
		// Returns true, which blocks initialization, in three cases: the DLL-main reason is
		// uint.MaxValue, the vcclrit reason is anything but uint.MaxValue, or the DLL-main reason
		// is neither 0 nor 1. Example: reasons 1 and uint.MaxValue give false, while a DLL-main
		// reason of 2 gives true.
		return __native_dllmain_reason == uint.MaxValue || __native_vcclrit_reason != uint.MaxValue || (__native_dllmain_reason != 1 && __native_dllmain_reason != 0);
	}

	internal static unsafe int DefaultDomainCallback(void* cookie)
	{
		// The KeepAlive call has no effect on the result; any cookie gives 0.
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsInitialization()
	{
		// True when per-process initializers exist and have not run, or when native initializers
		// exist, have not run, and native start-up is still __uninitialized. Example: with
		// per-process initialization done and the native start-up state past __uninitialized, this
		// gives false even while nativeInitialized is false.
		return (HasPerProcessInitializers() && !perProcessInitialized) || (HasNativeInitializers() && !nativeInitialized && __native_startup_state == __enative_startup_state.__uninitialized);
	}

	internal static void ResetDomainUnloadEnabled()
	{
		// From now on OnDomainUnload ignores both unload events until this field becomes non-zero
		// again.
		domainUnloadEnabled = 0;
	}

	internal static void ResetDomainUnloadHandled()
	{
		// After this reset, the next OnDomainUnload call made with unloading enabled wins the
		// exchange and runs the teardown again.
		domainUnloadHandled = 0;
	}

	internal static void ResetInitializedFlag()
	{
		isInitialized = false;
	}

	internal static void ResetInitStateC()
	{
		initStateC = b.Progress.State.ineligible;
	}

	internal static void ResetInitStateB()
	{
		initStateB = b.Progress.State.ineligible;
	}

	internal static void ResetInitStateD()
	{
		initStateD = b.Progress.State.ineligible;
	}

	internal static void ResetInitStateA()
	{
		initStateA = b.Progress.State.ineligible;
	}

	internal static unsafe void InitializeDefaultDomain(b.LanguageSupport* t)
	{
		// The message is stored before the work is done. If InitializeNativeAndPerProcess throws,
		// the text that GetHandleTarget reads back names this stage, and it stays until another
		// SetHandleTarget call replaces it.
		SetHandleTarget((d*)t, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		InitializeNativeAndPerProcess();
	}

	[DebuggerStepThrough]
	internal static unsafe void RegisterUnloadEvents(b.LanguageSupport* t)
	{
		// Same pattern as above: a failure while the unload handler is being added is reported
		// with this message.
		SetHandleTarget((d*)t, "The C++ module failed to load during registration for the unload events.\n");
		RegisterDomainUnloadHandler(OnDomainUnload);
	}

	internal static void RunAppExitCallbacks()
	{
		_app_exit_callback();
	}

	internal static unsafe int CleanupDefaultDomain(void* cookie)
	{
		// The exit callbacks run before any flag is cleared, so they still find per-process and
		// native state marked as initialized.
		_exit_callback();
		// Once this is cleared, NeedsInitialization reports true again wherever per-process
		// initializers exist.
		perProcessInitialized = false;
		// The C runtime exit and the state reset happen only when didNativeStartup was set, and it is then
		// cleared so _cexit runs at most once.
		if (didNativeStartup)
		{
			// _cexit runs the C runtime's exit processing without ending the process. The state is
			// then set back to __uninitialized, so a later start-up passes the native-start-up
			// test in NeedsInitialization again.
			_cexit();
			__native_startup_state = __enative_startup_state.__uninitialized;
			didNativeStartup = false;
		}
		// nativeInitialized is cleared on both paths, whether or not _cexit ran. The cookie is
		// never read, and the result is always 0.
		nativeInitialized = false;
		return 0;
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[PrePrepareMethod]
	internal static void OnDomainUnload(object source, EventArgs arguments)
	{
		// While unloading is disabled, the exchange below is not made either, so a call that comes
		// after unloading is enabled can still do the teardown.
		if (domainUnloadEnabled != 0)
		{
			// Exchange writes 1 and returns the previous value, so only the first caller sees 0. A
			// second event in the same shutdown finds 1 and returns without decrementing ci.
			if (Interlocked.Exchange(ref domainUnloadHandled, 1) == 0)
			{
				// The decrement precedes the app exit callbacks; UninitializeDefaultDomain() runs only for the
				// caller that brought the count to zero. The last user of ci does the final
				// teardown once, after the callbacks have run.
				bool flag = Interlocked.Decrement(ref ci) == 0;
				_app_exit_callback();
				if (flag)
				{
					UninitializeDefaultDomain();
				}
			}
		}
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal static unsafe void Cleanup(b.LanguageSupport* t, Exception innerException)
	{
		try
		{
			// This mirrors OnDomainUnload. The counter taken in Initialize is given back, and only
			// the call that reaches zero goes on to UninitializeDefaultDomain().
			bool flag = Interlocked.Decrement(ref ci) == 0;
			RunAppExitCallbacks();
			if (flag)
			{
				UninitializeDefaultDomain();
			}
		}
		catch (Exception e)
		{
			// The failure that led here and the exception the cleanup raised are thrown together,
			// so the caller sees both and not only the later one.
			ThrowCleanupException(innerException, e);
		}
		catch
		{
			// This catches thrown objects that are not Exception instances. Only the earlier
			// failure is passed on.
			ThrowCleanupException(innerException, null);
		}
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal static unsafe void Initialize(b.LanguageSupport* t)
	{
		bool flag = false;
		// PrepareConstrainedRegions marks the next try as a constrained region, so the runtime
		// prepares its catch code ahead of time. The Cleanup path then needs no fresh preparation
		// once a failure has occurred.
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetHandleTarget((d*)t, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			// With the try left empty, the work sits in the finally, which a thread abort does not
			// interrupt. The increment of ci and the setting of flag therefore happen together or
			// not at all.
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref ci);
				flag = true;
			}
			RunInitializationStages(t);
		}
		catch (Exception ex)
		{
			// Cleanup runs only when the count on ci was taken. Without this check, a failure in
			// SetHandleTarget would give back a count that was never taken.
			if (flag)
			{
				Cleanup(t, ex);
			}
			// The text is whichever stage message was stored last. For example, it is the
			// default-appdomain message if InitializeDefaultDomain had set it before the failure.
			// If Cleanup throws, its AggregateException leaves the method instead, and this line
			// is not reached.
			ThrowModuleLoadException(GetHandleTarget((d*)t), ex);
		}
		catch
		{
			if (flag)
			{
				Cleanup(t, null);
			}
			ThrowModuleLoadException(GetHandleTarget((d*)t), null);
		}
	}

	internal static unsafe b.LanguageSupport* ConstructLanguageSupport(b.LanguageSupport* t)
	{
		// The block needs at least four writable bytes at its start, because the handle value is
		// written there.
		AllocateHandle((d*)t);
		return t;
	}

	internal static unsafe void DestroyLanguageSupport(b.LanguageSupport* t)
	{
		FreeHandle((d*)t);
	}

	[DebuggerStepThrough]
	internal static unsafe d* AllocateHandle(d* t)
	{
		// The handle starts with no target. SetHandleTarget later gives it a message string, and
		// until then GetHandleTarget returns null.
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)t = intPtr.ToInt32();
		return t;
	}

	[DebuggerStepThrough]
	internal static unsafe void FreeHandle(d* t)
	{
		// The GCHandle is rebuilt from the stored int and then freed. The slot is zeroed
		// afterwards so that it no longer holds the freed value.
		IntPtr intPtr = new IntPtr(*(int*)t);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Free();
		*(int*)t = 0;
	}

	[DebuggerStepThrough]
	internal static unsafe d* SetHandleTarget(d* t, string value)
	{
		// Setting the target drops the previous string, so the handle keeps only the latest
		// message.
		IntPtr intPtr = new IntPtr(*(int*)t);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Target = value;
		return t;
	}

	internal static unsafe string GetHandleTarget(d* t)
	{
		IntPtr intPtr = new IntPtr(*(int*)t);
		GCHandle gCHandle = (GCHandle)intPtr;
		// The cast needs the target to be a string or null. A handle that never went through
		// SetHandleTarget gives null.
		return (string)gCHandle.Target;
	}

	[DebuggerStepThrough]
	internal static unsafe ValueType GetLockHandle()
	{
		if (lockHandle != null)
		{
			IntPtr intPtr = new IntPtr(lockHandle);
			// The GCHandle comes back boxed as a ValueType, so callers must unbox it. A null
			// result means lockHandle is not set.
			return (ValueType)GCHandle.FromIntPtr(intPtr);
		}
		return null;
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasLock()
	{
		// This is the same as ka() != null.
		return (ka() != null) != false;
	}

	[DebuggerStepThrough]
	internal static unsafe void AddLockReference()
	{
		// A new lock object is made only when HasLock is false. The count is reset to 0 and then
		// incremented, so the first reference leaves it at 1.
		if (!HasLock())
		{
			object obj = new object();
			// lockHandle is cleared before the new object is passed to jz.
			lockHandle = null;
			jz(obj);
			lockRefCount = 0;
		}
		lockRefCount++;
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EnterLock()
	{
		bool result = false;
		// When HasLock is false, no monitor is entered and false is returned. ExitLock behaves the
		// same way, so a caller can pair the two calls on the returned value.
		if (HasLock())
		{
			Monitor.Enter(ka());
			result = true;
		}
		return result;
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ExitLock()
	{
		bool result = false;
		if (HasLock())
		{
			// Monitor.Exit throws SynchronizationLockException if this thread does not hold the
			// monitor on the object that ka() returns. ExitLock must therefore follow a successful
			// EnterLock on the same thread.
			Monitor.Exit(ka());
			result = true;
		}
		return result;
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool AcquireLock()
	{
		AddLockReference();
		// The result is HasLock after the reference is added. Both exit-list setup methods below
		// build their lists only when it is true.
		return HasLock();
	}

	[DebuggerStepThrough]
	internal static void ReleaseLockReference()
	{
		// Each AcquireLock should be matched by exactly one call here, and kb is called when the
		// count reaches 0. A call made when the count is already 0 takes it to -1, and kb is not
		// called.
		lockRefCount--;
		if (lockRefCount == 0)
		{
			kb();
		}
	}

	[DebuggerStepThrough]
	internal static unsafe int _initatexit_m()
	{
		// Because flag is true, the test below only checks the result of AcquireLock. When that is
		// false, result stays 0 and the list fields keep their previous values.
		bool flag = true;
		int result = 0;
		if (AcquireLock() == flag)
		{
			// 32 pointer-sized entries, which matches the capacity of 32 stored in __exit_list_size.
			// Both numbers must change together.
			IntPtr intPtr = Marshal.AllocHGlobal(32 * sizeof(void*));
			// Only the encoded form of the block address is stored. Begin and end get the same
			// value, so the list starts with no entries between them.
			__onexitbegin_m = _encode_pointer(intPtr.ToPointer());
			__onexitend_m = __onexitbegin_m;
			// Example: a sizeof(void*) of 4 makes the block 128 bytes, and a sizeof(void*) of 8
			// makes it 256 bytes. The capacity stays 32 entries in both cases.
			__exit_list_size = 32u;
			result = 1;
		}
		return result;
	}

	[DebuggerStepThrough]
	internal static unsafe int _initatexit_app_domain()
	{
		bool flag = true;
		// Unlike _initatexit_m, this method returns 1 whether or not AcquireLock succeeded. When
		// it fails, the app-domain list fields keep their previous values.
		if (AcquireLock() == flag)
		{
			// This uses the same 32-entry layout as _initatexit_m, but for the
			// app-domain exit list.
			IntPtr intPtr = Marshal.AllocHGlobal(32 * sizeof(void*));
			__onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	internal static unsafe sbyte* GetLogicErrorMessage(std.logic_error* t)
	{
		// The message string object lies 12 bytes into the logic_error, and this returns the
		// character pointer that GetStringData gives for that object. The offset must match the
		// native layout of the type.
		return GetStringData((std.i*)((byte*)t + (nint)12));
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		// typeof(b.ThisModule).Module is the module that defines that type, so the handle is for
		// the module holding this code.
		return typeof(b.ThisModule).Module.ModuleHandle;
	}

	[DebuggerStepThrough]
	internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
	{
		ModuleHandle moduleHandle = GetThisModuleHandle();
		// The pointer value is treated as a 32-bit metadata token and resolved in this module's
		// metadata. GetFunctionPointer then gives the entry address of the resolved method. A
		// value that is not a method token of this module makes ResolveMethodHandle throw.
		RuntimeMethodHandle methodHandle = moduleHandle.ResolveMethodHandle((int)methodToken);
		IntPtr functionPointer = methodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}

	/// <summary>
	/// This overload does nothing with either pointer, and no memory is freed.
	/// </summary>
	internal static unsafe void delete(void* t, void* x)
	{
	}

	/// <summary>
	/// Every Dummy device and packet method except AddRef and Release returns this same fixed
	/// negative HRESULT, which COM callers read as failure. None of them touches its arguments, so
	/// out parameters such as ppPacket or pValue keep whatever the caller put in them.
	/// </summary>
	internal static unsafe int DummyDeviceQueryInterface(CDummySynDevice* t, _GUID* riid, void** ppvObject)
	{
		return -2147418113;
	}

	/// <summary>
	/// No count is kept here: AddRef and Release both return 1, so a release never frees the dummy
	/// device.
	/// </summary>
	internal static unsafe uint DummyDeviceAddRef(CDummySynDevice* t)
	{
		return 1u;
	}

	internal static unsafe uint DummyDeviceRelease(CDummySynDevice* t)
	{
		return 1u;
	}

	internal static unsafe int DummyDeviceGetProperty(CDummySynDevice* t, int lSpecifier, int* pValue)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceGetBooleanProperty(CDummySynDevice* t, int lSpecifier, int* pValue)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceGetBufferProperty(CDummySynDevice* t, int lSpecifier, byte* pBuffer, int* ulBufLen)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceSetProperty(CDummySynDevice* t, int lSpecifier, int lValue)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceGetPropertyDefault(CDummySynDevice* t, int lSpecifier, int* lValue)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceSetEventNotification(CDummySynDevice* t, void* hEvent)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceCreatePacket(CDummySynDevice* t, ISynPacket** ppPacket)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceLoadPacket(CDummySynDevice* t, ISynPacket* pPacket)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceForceMotion(CDummySynDevice* t, int lDeltaX, int lDeltaY, int lButtonState)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceForcePacket(CDummySynDevice* t, ISynPacket* pPacket)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceAcquire(CDummySynDevice* t, int lFlags)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceUnacquire(CDummySynDevice* t)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceCreateDisplay(CDummySynDevice* t, ISynDisplay** ppDisplay)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceSelect(CDummySynDevice* t, int lHandle)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceGetSequence(CDummySynDevice* t, int* plSequence)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceSetCallback(CDummySynDevice* t, _ISynDeviceEvents* pCallbackInstance)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceGetPropertyLimit(CDummySynDevice* t, int lSpecifier, int* pValue)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceTransferData(CDummySynDevice* t, uint ulWriteLength, byte* ucWriteBuffer, uint ulReadLength, byte* ucReadBuffer)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceTransferDataAlternate(CDummySynDevice* t, uint ulWriteLength, byte* ucWriteBuffer, uint ulReadLength, byte* ucReadBuffer)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceSelectWithFlags(CDummySynDevice* t, int lHandle, int lFlags)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceForceMotionWithWheel(CDummySynDevice* t, int lDeltaX, int lDeltaY, int lButtonState, int lWheelDelta)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceForceMotionWithWheelAlternate(CDummySynDevice* t, int lDeltaX, int lDeltaY, int lButtonState, int lWheelDelta)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceSetAccessRight(CDummySynDevice* t, int lSpecifier, int lSynAccessRightType)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDevicePostPacket(CDummySynDevice* t, ISynPacket* pPacket)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceProcessPacket(CDummySynDevice* t, ISynPacket* pPacket)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceTriggerZoneAction(CDummySynDevice* t, uint dwZoneID, uint dwActionID, char* pszPlugInName)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceSendData(CDummySynDevice* t, int lType, int lSize, byte* ucData)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceForceMotionWithFlags(CDummySynDevice* t, int lDeltaX, int lDeltaY, int lButtonState, int lWheelDelta, int lFlags)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceReadPackets(CDummySynDevice* t, ISynPacket** ppPacket, uint ulPacketCount)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceGetDataBlock(CDummySynDevice* t, int lSpecifier, ushort wArg, byte* pucData, ushort nData)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceCreateGroup(CDummySynDevice* t, ISynGroup** ppGroup)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceApplyGroup(CDummySynDevice* t, ISynGroup* pGroup)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceSetDataBlock(CDummySynDevice* t, int lSpecifier, ushort wArg, byte* pucData, ushort nData)
	{
		return -2147418113;
	}

	internal static unsafe int DummyDeviceExchangeDataBlock(CDummySynDevice* t, int lSpecifier, ushort wArg, byte* pucData, ushort nData)
	{
		return -2147418113;
	}

	internal static unsafe int DummyPacketQueryInterface(CDummySynPacket* t, _GUID* riid, void** ppvObject)
	{
		return -2147418113;
	}

	/// <summary>
	/// This works as the device stubs do: AddRef and Release return a constant 1 and keep no count.
	/// </summary>
	internal static unsafe uint DummyPacketAddRef(CDummySynPacket* t)
	{
		return 1u;
	}

	internal static unsafe uint DummyPacketRelease(CDummySynPacket* t)
	{
		return 1u;
	}

	internal static unsafe int DummyPacketGetProperty(CDummySynPacket* t, int lSpecifier, int* pValue)
	{
		return -2147418113;
	}

	internal static unsafe int DummyPacketSetProperty(CDummySynPacket* t, int lSpecifier, int lValue)
	{
		return -2147418113;
	}

	internal static unsafe int DummyPacketGetBufferProperty(CDummySynPacket* t, int lSpecifier, byte* pBuffer, int* ulBufLen)
	{
		return -2147418113;
	}

	internal static unsafe int DummyPacketCopy(CDummySynPacket* t, ISynPacket* pFrom)
	{
		return -2147418113;
	}

	/// <summary>
	/// Both SynDevice handlers ignore their arguments and return 0.
	/// </summary>
	internal static unsafe int SynDeviceHandleNotification(SynDevice* t, int x)
	{
		return 0;
	}

	internal static unsafe int SynDeviceHandleData(SynDevice* t, int lType, int lSize, byte* ucData)
	{
		return 0;
	}

	internal static unsafe uint SynDeviceAddRef(SynDevice* t)
	{
		// The reference count is the 4-byte int 12 bytes past t, and it is changed atomically. The
		// new count is returned: a count of 1 becomes 2, and 2 is returned.
		return (uint)InterlockedIncrement((int*)((byte*)t + 12));
	}

	internal static unsafe uint SynDeviceRelease(SynDevice* t)
	{
		// The count is decremented atomically, and the value the decrement gave is returned,
		// since the object may be deleted by then.
		SynDevice* ptr = (SynDevice*)((byte*)t + 12);
		int num = InterlockedDecrement((int*)ptr);
		if (num == 0)
		{
			// The full object starts 8 bytes before this interface pointer. Its destructor runs first, then
			// the memory is freed, only when the count reaches zero.
			SynDevice* ptr2 = (SynDevice*)((byte*)t - 8);
			if (ptr2 != null)
			{
				DestroySynDevice(ptr2);
				delete(ptr2);
			}
		}
		// Example: a count of 2 drops to 1, which is returned while the object stays alive. A
		// count of 1 drops to 0, and the object is destroyed and freed before 0 is returned.
		return (uint)num;
	}

	internal static unsafe ISynDevice* SynDeviceGetInterface(SynDevice* t)
	{
		// The 4 bytes at offset 4 are read as an address. When that value is nonzero it is
		// returned as the interface; otherwise the interface is the block 16 bytes past t.
		// Example: a stored value of 0 with t at address 1000 gives 1016.
		uint num = (uint)(*(int*)((byte*)t + 4));
		return (ISynDevice*)((num != 0) ? (byte*)num : ((byte*)t + 16));
	}

	internal static unsafe void RegisterFirstStaticCleanup()
	{
		_atexit_m(&mz);
	}

	internal static unsafe void CloseRegistryKey(ATL.CRegKey* t)
	{
		// The key handle sits in the first four bytes. It is closed only when nonzero, and the
		// slot is then zeroed so a second call does not close it again. The field at offset 4 is
		// cleared in either case.
		uint num = (uint)(*(int*)t);
		if (num != 0)
		{
			RegCloseKey((HKEY__*)num);
			*(int*)t = 0;
		}
		*(int*)((byte*)t + 4) = 0;
	}

	internal static unsafe void RegisterSecondStaticCleanup()
	{
		_atexit_m(&nf);
	}

	internal static IntPtr WPFHwndSourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
	{
		// For message 135 the hook sets handled and returns 135 as the result. Every other message
		// returns zero and leaves handled as it was, so WPF passes that message on to other hooks
		// and to the window's default processing.
		if (msg == 135)
		{
			handled = true;
			IntPtr result = new IntPtr(135);
			return result;
		}
		return IntPtr.Zero;
	}

	internal static unsafe int About(HWND__* hDlg, uint message, uint wParam, int lParam)
	{
		// Message 272 returns 1 at once. Message 273 closes the dialog only when the low 16 bits
		// of wParam are 1 or 2, and it passes that number to EndDialog as the result. Example:
		// wParam 65538 has low 16 bits of 2, so EndDialog gets 2 and the method returns 1. Any
		// other message or id returns 0.
		if (message != 272)
		{
			if (message == 273)
			{
				ushort num = (ushort)wParam;
				if (num == 1 || num == 2)
				{
					EndDialog(hDlg, num);
					return 1;
				}
			}
			return 0;
		}
		return 1;
	}

	internal static unsafe int HandleNotification(aq* t, int x)
	{
		// The arguments are ignored, and the result is always 0.
		return 0;
	}

	internal static unsafe void FreeStorage(std.au* t)
	{
		// The first four bytes of the object hold the storage pointer, which is passed to delete
		// unchanged. The field itself is not cleared.
		delete((void*)*(int*)t);
	}

	internal static unsafe void FreeListNode(std.aw* t, std.av._Node* _Ptr, uint __unnamed001)
	{
		// Only the node is freed, and the third argument is not used.
		delete(_Ptr);
	}

	internal static unsafe int IsEqualGUID(_GUID* rguid1, _GUID* rguid2)
	{
		byte* left = (byte*)rguid1;
		byte* right = (byte*)rguid2;
		// The 16 bytes are compared in order, and 0 is returned at the first difference; 1 is
		// returned only when every byte matches. Example: two GUIDs that differ only in byte 15
		// pass 15 equal comparisons and then return 0.
		for (uint i = 0; i < 16u; i++)
		{
			if (left[i] != right[i])
			{
				return 0;
			}
		}
		return 1;
	}
}
