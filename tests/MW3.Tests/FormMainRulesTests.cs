/*
 * Exercises private FormMain helpers by name on the shared test form: hex and binary text
 * conversion, the two tables between scan codes and HID usages, and the searches over tagged
 * script lines that find a layer or a press or release branch. The last test turns a hardware
 * macro's hex bytes into script lines and reads those lines back to the same bytes.
 */
using System.Collections.Generic;
using System.Linq;
using ControlLib;
using Xunit;
using static MW3.Tests.TestForm;

namespace MW3.Tests
{
    /// <summary>
    /// The conversions and script searches that saving and loading macros rest on.
    /// </summary>
    public class FormMainRulesTests
    {
        [Fact]
        public void HexAndBinaryConversions()
        {
            // 10 comes back as two upper-case hex digits with a leading zero, FE goes back to the
            // byte 254, and the binary text 0101 reads as 5.
            Assert.Equal("0A", On(f => Call(f, "BinToHex", (byte)10)));
            Assert.Equal((byte)0xFE, On(f => Call(f, "HexToBin", "FE")));
            Assert.Equal(5, On(f => Call(f, "BinaryToDecimal", "0101")));
        }

        [Fact]
        public void ScanCodesAndHidUsagesMapBothWays()
        {
            // Both tables are private fields of the form, read rather than rebuilt, so the test
            // checks what the form itself uses.
            int[] scantohid = On(f => Get<int[]>(f, "scantohid")), hidtoscan = On(f => Get<int[]>(f, "hidtoscan"));
            // a, Enter, keypad Enter, RCtrl, RAlt, Right (E0 keys as make code + 0x80)
            int[] scans = { 0x1E, 0x1C, 156, 157, 184, 0xCD };
            int[] hids = { 0x04, 0x28, 0x58, 0xE4, 0xE6, 0x4F };
            // Each pair is checked in both directions, so a key right in one table but wrong in
            // the other still fails.
            for (int i = 0; i < scans.Length; i++)
            {
                Assert.Equal(hids[i], scantohid[scans[i]]);
                Assert.Equal(scans[i], hidtoscan[hids[i]]);
            }
        }

        [Fact]
        public void LayerCheckLinesNameTheirLayer()
        {
            On(f => f.SelecteDeviceLayers = new List<Layer> { new Layer("<Default>", "", -1), new Layer("Red", "Layer_Red", 1) });
            // The layer is found by the variable named in the If line, so Layer_Red gives the
            // layer shown as Red; a bare Else line names no variable and gives the default layer.
            Assert.Equal("Red", On(f => Call(f, "GetLayerName", "\t\t\tElse If Layer_Red = 1 'Layer Check [MWTAG16]")));
            Assert.Equal("<Default>", On(f => Call(f, "GetLayerName", "\t\t\tElse 'Layer Check          [MWTAG16]")));
        }

        [Fact]
        public void TagSearchesTellOpeningFromClosingTags()
        {
            List<string> lines = new List<string> { "Case 1001 'K", "If Layer_Red = 1 'Layer Check [MWTAG16]",
                "If State 'Pressed [MWTAG10]", "Else 'Released [MWTAG11]", "End If 'Press-Release [/MWTAG10/MWTAG11]",
                "End If 'End Layer Check [/MWTAG16]" };
            // Index 4 also carries MWTAG11 inside its closing tag, yet the search for the opening
            // tag stops at 3 and the search for the closing tag at 4; both searches cover indexes
            // 0 to 5.
            Assert.Equal(3, On(f => Call(f, "GetIndexForState", lines, 0, 5, FormMain.MWTAG11)));
            Assert.Equal(4, On(f => Call(f, "GetIndexForState", lines, 0, 5, FormMain.MWTAG10_11_)));
            Assert.Equal(1, On(f => Call(f, "LayerExistsForCID", lines, 0, 6, "Layer_Red")));
        }

        [Fact]
        public void HardwareMacroBecomesHWLinesThatGiveItBack()
        {
            // The first three lines wrap the send line in a block named "a"; the lines after them
            // hold the remaining commands.
            var lines = On(f => (List<string>)Call(f, "AddHWMacroPi3", "04 FE 04 F0 00 FE F0 00 FD 19", KeyState.Press, true));
            Assert.Equal(new[] { "<\"a\">", "HW.sendScanCode(\"30:1,30:0\")", "</\"a\">" }, lines.Take(3));
            // Each command line read back as LoadMacros_HW_Script reads it gives its bytes again.
            string hex = "";
            foreach (string line in lines.Skip(3).Where(l => l.StartsWith("HW.")))
            {
                // Each line goes in with a leading apostrophe, and the hex so far goes in args[1]
                // and is read back from there after the call, so every line appends to the text of
                // the lines before it.
                object[] args = { new List<string> { "'" + line }, hex };
                On(f => Call(f, "HWMacroToHex", args));
                hex = (string)args[1];
            }
            // The read-back bytes are the input's bytes after its first three, each followed by
            // one space.
            Assert.Equal("F0 00 FE F0 00 FD 19 ", hex);
        }
    }
}
