/*
 * Checks PIETools' key conversions: virtual key to scan code, scan code back to the key's name, a
 * character to its key and shift, and a key pair to the text it types, which depends on keys held
 * down at the time.
 */
using PIETools.UI.Input;
using Xunit;

namespace MW3.Tests
{
    public class KeyCodeTests
    {
        [Fact]
        public void ScanCodesOfKeysAndBack()
        {
            Assert.Equal(0x3B, PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_F1));
            Assert.Equal(0x1C, PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Return));
            // Extended keys come back as make code plus 0x80: Home gives 0xC7 and Divide 0xB5,
            // while NumPad7 stays at 0x47.
            Assert.Equal(0xC7, PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Home));
            Assert.Equal(0x47, PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_NumPad7));
            Assert.Equal(0xB5, PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Divide));
            Assert.Equal(0x1D, PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_LCONTROL));
            // FormMain names keys by ToString(): the plain name, not the VK_ alias.
            var names = new[] { "Escape", "LControl", "RControl", "Enter", "Enter", "Home", "Home", "End", "Insert",
                "Delete", "PageUp", "PageDown", "Left", "Right", "Up", "Down", "Clear", "A", "LWin", "F11" };
            // Plain and extended codes can share a name: 0x1C and 0x9C both give Enter, 0x47 and
            // 0xC7 both Home, while 0x1D and 0x9D give LControl and RControl.
            var codes = new[] { 0x01, 0x1D, 0x9D, 0x1C, 0x9C, 0x47, 0xC7, 0xCF, 0xD2, 0xD3, 0xC9, 0xD1, 0xCB, 0xCD,
                0xC8, 0xD0, 0x4C, 0x1E, 0xDB, 0x57 };
            for (int i = 0; i < codes.Length; i++)
                Assert.Equal(names[i], PISendInput.ScanCodeToVK(codes[i]).ToString());
        }

        [Fact]
        public void VkKeyScanGivesKeyAndShift()
        {
            Assert.Equal(0x41, PIKeyboard.VkKeyScan('a'));
            Assert.Equal(0x1BF, PIKeyboard.VkKeyScan('?'));
            // The value VkKeyScan gives for n is cast straight to a virtual key code, and that
            // maps to scan code 0x31.
            Assert.Equal(0x31, PISendInput.VKtoScanCode((PIKeyVirtualCodes)PIKeyboard.VkKeyScan('n')));
        }

        [Fact]
        public void CodeToStringFollowsShift()
        {
            Assert.Equal("a", KeyboardHelper.CodeToString(0x41, 0x1E));
            // While scan code 0x2A is held down, the same key pair gives upper-case A.
            PISendInput.SendScanCode(0x2A, true);
            Assert.Equal("A", KeyboardHelper.CodeToString(0x41, 0x1E));
            // 0x2A is released again, so no later test runs with it held.
            PISendInput.SendScanCode(0x2A, false);
            // Scan code 0x47, which maps to Home above, types no character, so the result is
            // empty.
            Assert.Equal("", KeyboardHelper.CodeToString(0x24, 0x47));
        }
    }
}
