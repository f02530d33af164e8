/*
 * Checks that XmlSerializer turns one device description into a Device whose parts can be read
 * back: a button's control ID and byte, the unit ID byte, a LED command byte and control byte
 * under Output, and a mode's endpoint. The description is parsed from memory, with no file.
 */
using System.IO;
using System.Xml.Serialization;
using Xunit;

namespace MW3.Tests
{
    public class DeviceXmlTests
    {
        /// <summary>
        /// Attributes are single-quoted so the verbatim literal needs no doubled quotes; each list
        /// holds one entry, which the asserts read at index 0.
        /// </summary>
        const string Xml = @"<Device VID='1523' SoftwareModePID='1089' Name='Pad' Type='0'>
  <Input><GeneralData>
    <Buttons><Button Byte='3' Bit='1' CID='1001' Name='Button2' Image='key' x1='5' y1='6' x2='7' y2='8'/></Buttons>
    <UnitID Byte='1'/>
  </GeneralData></Input>
  <Output IDByte='1' Value='0'>
    <SetLed><CommandBytes><CommandByte Byte='1' Value='179' Name='Command'/></CommandBytes>
            <ControlBytes><ControlByte CID='3002' Byte='2' Bit='6' Name='Red'/></ControlBytes></SetLed>
  </Output>
  <Modes><Mode Name='Software' PID='1089' Default='true'><Endpoints><Endpoint Name='Splat' ID='SplatInput'/></Endpoints></Mode></Modes>
</Device>";

        [Fact]
        public void DeviceDescriptionReadsInputOutputAndModes()
        {
            // Single quotes become double quotes before parsing, giving the serializer ordinary
            // XML.
            var device = (Device)new XmlSerializer(typeof(Device)).Deserialize(new StringReader(Xml.Replace('\'', '"')));
            Assert.Equal(1089, device.SoftwareModePID);
            var button = device.input.generalData.buttons[0];
            Assert.Equal(1001, button.cid);
            Assert.Equal(3, button.Byte);
            Assert.Equal(1, device.input.generalData.unitID.Byte);
            Assert.Equal(179, device.output.SetLed.CommandBytes[0].Value);
            Assert.Equal(3002, device.output.SetLed.ControlBytes[0].Cid);
            Assert.Equal("SplatInput", device.modes[0].Endpoints[0].ID);
        }
    }
}
