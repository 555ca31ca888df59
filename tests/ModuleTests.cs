/*
 * Drives the module's start-up and shutdown through Module1's statics: Initialize raises the user
 * count ci and runs the native and per-process initialisers, and the Cleanup or OnDomainUnload
 * that brings ci to 0 runs the exit list and resets the flags. The tests share those statics and
 * the calls list, so each returns them to the unset state it found.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class ModuleTests
{
	/// <summary>
	/// Records the order in which exit-list entries run.
	/// </summary>
	static readonly List<string> calls = new List<string>();

	static void First()
	{
		calls.Add("first");
	}

	static void Second()
	{
		calls.Add("second");
	}

	/// <summary>
	/// Throws a type other than InvalidOperationException so the test can see Initialize wrap it.
	/// </summary>
	static void FailingInitializer()
	{
		throw new InvalidCastException();
	}

	[Fact]
	public void StartUpRunsEachStageAndTheLastUserTearsDown()
	{
		// As the start does it: construct, initialise, destroy; shutdown comes with the unload event.
		b.LanguageSupport languageSupport;
		Module1.ConstructLanguageSupport(&languageSupport);
		Module1.Initialize(&languageSupport);
		// After start-up the message handle keeps the text of the last stage, the unload-event
		// registration.
		Assert.Equal("The C++ module failed to load during registration for the unload events.\n", Module1.GetHandleTarget((d*)&languageSupport));
		Module1.DestroyLanguageSupport(&languageSupport);
		Assert.Equal(1, Module1.ci);
		Assert.True(Module1.isInitialized);
		Assert.True(Module1.perProcessInitialized && Module1.nativeInitialized && Module1.didNativeStartup);
		Assert.Equal(Module1.__enative_startup_state.__initialized, Module1.__native_startup_state);
		Assert.False(Module1.NeedsInitialization());

		// The unload event with ci at 1 tears down fully: native state uninitialised, lock gone,
		// initialisation needed again.
		Module1.OnDomainUnload(null, null);
		Assert.Equal(0, Module1.ci);
		Assert.False(Module1.perProcessInitialized || Module1.nativeInitialized || Module1.didNativeStartup);
		Assert.Equal(Module1.__enative_startup_state.__uninitialized, Module1.__native_startup_state);
		Assert.False(Module1.HasLock());
		Assert.True(Module1.NeedsInitialization());
	}

	[Fact]
	public void AFailingStageNamesItselfAfterCleanup()
	{
		Action[] initializers = Module1.perProcessInitializers;
		Module1.perProcessInitializers = new Action[] { FailingInitializer };
		b.LanguageSupport languageSupport;
		b.LanguageSupport* t = Module1.ConstructLanguageSupport(&languageSupport);
		try
		{
			// The failure comes out as InvalidOperationException naming the default-appdomain
			// stage with the thrown exception inside, and the partial start-up is already undone.
			InvalidOperationException e = Assert.Throws<InvalidOperationException>(() => Module1.Initialize(t));
			Assert.Equal("The C++ module failed to load while attempting to initialize the default appdomain.\n", e.Message);
			Assert.IsType<InvalidCastException>(e.InnerException);
			Assert.Equal(0, Module1.ci);
			Assert.False(Module1.nativeInitialized || Module1.HasLock());
		}
		finally
		{
			Module1.perProcessInitializers = initializers;
			Module1.DestroyLanguageSupport(&languageSupport);
		}
	}

	[Fact]
	public void OnlyTheCallThatReachesZeroTearsDown()
	{
		b.LanguageSupport languageSupport;
		Module1.ConstructLanguageSupport(&languageSupport);
		Module1.Initialize(&languageSupport);
		// A second user, as another app domain's Initialize counts itself.
		Module1.ci++;
		// With ci at 2 this Cleanup only counts down; native start-up stays until the count
		// reaches 0.
		Module1.Cleanup(&languageSupport, null);
		Assert.Equal(1, Module1.ci);
		Assert.True(Module1.nativeInitialized && Module1.didNativeStartup);
		Module1.Cleanup(&languageSupport, null);
		Assert.Equal(0, Module1.ci);
		Assert.False(Module1.nativeInitialized || Module1.didNativeStartup);

		// A second unload notice does nothing.
		Module1.Initialize(&languageSupport);
		Module1.OnDomainUnload(null, null);
		// ci stays at 0 rather than going negative.
		Module1.OnDomainUnload(null, null);
		Assert.Equal(0, Module1.ci);
		Module1.DestroyLanguageSupport(&languageSupport);
	}

	[Theory]
	[InlineData(uint.MaxValue, uint.MaxValue, true)]
	[InlineData(1u, uint.MaxValue, false)]
	[InlineData(2u, uint.MaxValue, true)]
	[InlineData(0u, 1u, true)]
	public void InitializationIsBlockedOutsideAKnownEntryReason(uint dllmainReason, uint vcclritReason, bool blocked)
	{
		Module1.__native_dllmain_reason = dllmainReason;
		Module1.__native_vcclrit_reason = vcclritReason;
		// Of these four cases only a DllMain reason of 1 with no vcclrit reason leaves
		// initialisation unblocked.
		Assert.Equal(blocked, Module1.IsInitializationBlocked());
		Module1.__native_dllmain_reason = Module1.__native_vcclrit_reason = uint.MaxValue;
	}

	[Fact]
	public void ExitListRunsLastRegisteredFirstAndDestroysTheStatics()
	{
		calls.Clear();
		int releases = DeviceTests.Releases;
		b.LanguageSupport languageSupport;
		Module1.ConstructLanguageSupport(&languageSupport);
		Module1.Initialize(&languageSupport);
		// Pinning the statics lets the test plant a fake held device and a nonzero key handle for
		// the exit-time destructors.
		fixed (SynDevice* device = &Module1.staticSynDevice)
		fixed (ATL.CRegKey* key = &Module1.staticRegKey)
		{
			*(int*)((byte*)device + 4) = (int)DeviceTests.FakeDevice();
			*(int*)key = 0x1234;
			Assert.Equal(0, Module1._atexit_m(&First));
			Assert.Equal(0, Module1._atexit_m(&Second));
			// The exit list runs last-registered-first; the destructors zero the key and release
			// the device once.
			Module1.Cleanup(&languageSupport, null);
			Assert.Equal(new[] { "second", "first" }, calls);
			Assert.Equal(0, *(int*)key);
			Assert.Equal(releases + 1, DeviceTests.Releases);
			*(int*)((byte*)device + 4) = 0;
		}
		// Running the exit list gave back the lock reference that _initatexit_m took.
		Assert.False(Module1.HasLock());
		Module1.DestroyLanguageSupport(&languageSupport);
	}

	[Fact]
	public void ExitListGrowsWhenFullAndRefusesWithoutAList()
	{
		calls.Clear();
		// Before _initatexit_m there is no list, so registration fails with -1.
		Assert.Equal(-1, Module1._atexit_m(&First));
		Assert.Equal(1, Module1._initatexit_m());
		for (int n = 0; n < 40; n++)
		{
			Assert.Equal(0, Module1._atexit_m(&First));
		}
		// A full list doubles, so 40 entries leave a capacity of 64.
		Assert.Equal(64u, Module1.__exit_list_size);
		Module1._exit_callback();
		Assert.Equal(40, calls.Count);
		Assert.False(Module1.HasLock());
		// _exit_callback freed the list and cleared its pointers, so registration fails again.
		Assert.Equal(-1, Module1._atexit_m(&First));
	}

	[Fact]
	public void LockLivesWhileReferencedAndHandleKeepsTheLastText()
	{
		Assert.False(Module1.EnterLock());
		Assert.False(Module1.ExitLock());
		// AcquireLock creates the lock with one reference, so after AddLockReference two releases
		// are needed to remove it.
		Assert.True(Module1.AcquireLock());
		Module1.AddLockReference();
		Assert.True(Module1.EnterLock());
		Assert.True(Module1.ExitLock());
		Module1.ReleaseLockReference();
		Assert.True(Module1.HasLock());
		Module1.ReleaseLockReference();
		Assert.False(Module1.HasLock());
		Assert.False(Module1.EnterLock());

		d handle;
		Module1.AllocateHandle(&handle);
		Module1.SetHandleTarget(&handle, "first");
		// A new target replaces the old one, and FreeHandle zeroes the 4-byte cell.
		Module1.SetHandleTarget(&handle, "second");
		Assert.Equal("second", Module1.GetHandleTarget(&handle));
		Module1.FreeHandle(&handle);
		Assert.Equal(0, *(int*)&handle);
	}
}
