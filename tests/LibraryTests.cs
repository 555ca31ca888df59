/*
 * Checks the module's small library routines: registry key closing, logic error text, heap
 * release, GUID comparison and resolving a method token.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class LibraryTests
{
	[Fact]
	public void RegistryKeyClosesOnceAndClearsBothFields()
	{
		int* key = stackalloc int[2];
		key[0] = 0x80;
		key[1] = 7;
		Module1.CloseRegistryKey((ATL.CRegKey*)key);
		Assert.Equal(new[] { 0, 0 }, new[] { key[0], key[1] });
		// Closing again with a zero handle still clears the second field.
		key[1] = 7;
		Module1.CloseRegistryKey((ATL.CRegKey*)key);
		Assert.Equal(new[] { 0, 0 }, new[] { key[0], key[1] });
	}

	[Fact]
	public void LogicErrorGivesItsMessage()
	{
		byte* error = stackalloc byte[36];
		byte[] text = { (byte)'b', (byte)'a', (byte)'d', (byte)' ', (byte)'i', (byte)'n', (byte)'d', (byte)'e', (byte)'x', 0 };
		// The text goes at byte 12, where the message string starts; byte 28 gets 9, its length,
		// and byte 32 gets 15.
		Marshal.Copy(text, 0, (IntPtr)(error + 12), text.Length);
		*(int*)(error + 28) = 9;
		*(int*)(error + 32) = 15;
		Assert.Equal("bad index", Marshal.PtrToStringAnsi((IntPtr)Module1.GetLogicErrorMessage((std.logic_error*)error)));
	}

	[Fact]
	public void StorageAndListNodesGoBackToTheHeap()
	{
		void* storage = Module1.@new(40);
		int field = (int)storage;
		// FreeStorage reads the block from the first 4 bytes of its argument; getting the same
		// address back shows the block was freed.
		Module1.FreeStorage((std.au*)&field);
		Assert.Equal((IntPtr)storage, (IntPtr)Module1.@new(40));
		Module1.FreeListNode(null, (std.av._Node*)storage, 1);
		Assert.Equal((IntPtr)storage, (IntPtr)Module1.@new(40));
		// The placement form gives nothing back.
		Module1.delete(storage, storage);
		// Placement delete leaves the block allocated, so the next request gets another address.
		Assert.NotEqual((IntPtr)storage, (IntPtr)Module1.@new(40));
	}

	[Fact]
	public void GuidsAreEqualOnlyWhenAllSixteenBytesMatch()
	{
		Guid left = Guid.NewGuid();
		byte[] bytes = left.ToByteArray();
		Guid same = new Guid(bytes);
		// One flipped bit in the last byte makes the GUIDs unequal.
		bytes[15] ^= 1;
		Guid other = new Guid(bytes);
		Assert.Equal(1, Module1.IsEqualGUID((_GUID*)&left, (_GUID*)&same));
		Assert.Equal(0, Module1.IsEqualGUID((_GUID*)&left, (_GUID*)&other));
	}

	[Fact]
	public void MethodTokenBecomesACallableEntryPoint()
	{
		int token = typeof(Module1).GetMethod("ResetDomainUnloadHandled", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).MetadataToken;
		// The method's metadata token, cast to a function pointer, becomes a callable entry point;
		// the field is restored for other tests.
		delegate*<void> reset = (delegate*<void>)Module1.ResolveFunctionPointer((delegate*<void*>)token);
		int handled = Module1.domainUnloadHandled;
		Module1.domainUnloadHandled = 1;
		reset();
		Assert.Equal(0, Module1.domainUnloadHandled);
		Module1.domainUnloadHandled = handled;
	}
}
