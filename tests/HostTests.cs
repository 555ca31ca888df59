/*
 * Checks the window hook that HostPage installs and the dialog procedure About.
 */
using System;
using Xunit;

public unsafe class HostTests
{
	[Fact]
	public void HookAnswersDialogCodeAndLeavesTheRestToWpf()
	{
		bool handled = false;
		// Only message 135 is answered and marked handled; 135 in wParam does not count.
		Assert.Equal((IntPtr)135, Module1.WPFHwndSourceHook(IntPtr.Zero, 135, IntPtr.Zero, IntPtr.Zero, ref handled));
		Assert.True(handled);
		handled = false;
		Assert.Equal(IntPtr.Zero, Module1.WPFHwndSourceHook(IntPtr.Zero, 256, (IntPtr)135, IntPtr.Zero, ref handled));
		Assert.False(handled);
	}

	[Theory]
	[InlineData(272u, 0u, 1)]
	[InlineData(273u, 1u, 1)]
	[InlineData(273u, 2u, 1)]
	[InlineData(273u, 0x30001u, 1)]
	[InlineData(273u, 3u, 0)]
	[InlineData(273u, 0x10000u, 0)]
	[InlineData(16u, 1u, 0)]
	public void AboutEndsOnlyForControlOneOrTwo(uint message, uint wParam, int answer)
	{
		// For message 273 only the low 16 bits of wParam count: 0x30001 acts like 1, 0x10000 like
		// 0.
		Assert.Equal(answer, Module1.About((HWND__*)0x100, message, wParam, 0));
	}
}
