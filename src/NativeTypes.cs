using System.Runtime.InteropServices;

// The native types that the module's code names, as managed code sees them: where the code reads
// at an offset, the size covers it; the rest are opaque.

namespace b
{
	internal static class Progress
	{
		internal enum State
		{
			ineligible
		}
	}

	// Its first 4 bytes are the message handle (d).
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct LanguageSupport
	{
	}

	internal class ThisModule
	{
	}
}

namespace std
{
	internal struct i
	{
	}

	internal struct ap
	{
	}

	internal struct exception
	{
	}

	// The message string (24 bytes) starts at byte 12.
	[StructLayout(LayoutKind.Sequential, Size = 36)]
	internal struct logic_error
	{
	}

	// The storage pointer is in the first 4 bytes.
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct au
	{
	}

	internal struct aw
	{
	}

	internal struct av
	{
		internal struct _Node
		{
		}
	}
}

namespace ATL
{
	// The key handle at byte 0, a second field at byte 4.
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct CRegKey
	{
	}
}

// The message handle cell: one int.
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct d
{
}

internal struct aq
{
}

internal struct CDummySynDevice
{
}

internal struct CDummySynPacket
{
}

// The held device at byte 4, the event part from byte 8 with its reference count at byte 20, and
// the embedded fallback device at byte 16.
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct SynDevice
{
}

internal struct ISynDevice
{
}

internal struct ISynPacket
{
}

internal struct ISynDisplay
{
}

internal struct ISynGroup
{
}

internal struct _ISynDeviceEvents
{
}

internal struct HWND__
{
}

internal struct HDC__
{
}

internal struct HMENU__
{
}

internal struct HINSTANCE__
{
}

internal struct HICON__
{
}

internal struct HACCEL__
{
}

internal struct HKEY__
{
}

internal struct tagMSG
{
}

internal struct tagPAINTSTRUCT
{
}

internal struct tagRECT
{
}

internal struct tagWNDCLASSEXW
{
}

internal struct tagACTCTXW
{
}

internal struct _SECURITY_ATTRIBUTES
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct _GUID
{
}

internal struct IUnknown
{
}

internal struct _EXCEPTION_POINTERS
{
}

internal struct _s__ThrowInfo
{
}

internal struct _RTL_CRITICAL_SECTION
{
}
