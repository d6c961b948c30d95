/*
 * Entry points used by SDK, each building a fresh command object and running it once on the given
 * port. UploadCard returns the number read, or null when the exchange fails.
 */
namespace PRN0N1117
{
    internal class Helper
    {
        public static bool UploadCard(string Port, int BaudRate, out string Number)
        {
            Command.UpCard upCard = new Command.UpCard();
            if (upCard.Execute(Port, BaudRate))
            {
                Number = upCard.Number;
                return true;
            }
            else
            {
                Number = null;
                return false;
            }
        }

        public static bool Open(string Port, int BaudRate, byte Relay, ushort Delay)
        {
            Command.Open open = new Command.Open(Relay, Delay);
            return open.Execute(Port, BaudRate);
        }
    }
}
