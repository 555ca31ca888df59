using Xunit;

public unsafe class ModuleTests
{
	[Fact]
	public void StartUpRunsEachStageAndTheLastUserTearsDown()
	{
		// As the start does it: construct, initialise, destroy; shutdown comes with the unload event.
		b.LanguageSupport languageSupport;
		Module1.ConstructLanguageSupport(&languageSupport);
		Module1.Initialize(&languageSupport);
		Assert.Equal("The C++ module failed to load during registration for the unload events.\n", Module1.GetHandleTarget((d*)&languageSupport));
		Module1.DestroyLanguageSupport(&languageSupport);
		Assert.Equal(1, Module1.ci);
		Assert.True(Module1.isInitialized);
		Assert.True(Module1.cf && Module1.ch && Module1.cl);
		Assert.Equal(Module1.__enative_startup_state.__initialized, Module1.__native_startup_state);
		Assert.False(Module1.NeedsInitialization());

		Module1.OnDomainUnload(null, null);
		Assert.Equal(0, Module1.ci);
		Assert.False(Module1.cf || Module1.ch || Module1.cl);
		Assert.Equal(Module1.__enative_startup_state.__uninitialized, Module1.__native_startup_state);
		Assert.False(Module1.HasLock());
		Assert.True(Module1.NeedsInitialization());
	}
}
