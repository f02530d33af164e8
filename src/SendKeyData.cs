/*
 * Carries a scan code and a keyPress flag as public, mutable fields.
 */
namespace MW3
{
    public class SendKeyData
    {
        public int Scancode;
        public bool keyPress;

        public SendKeyData(int Scancode, bool keyPress)
        {
            this.Scancode = Scancode;
            this.keyPress = keyPress;
        }
    }
}
