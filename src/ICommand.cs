/*
 * One device exchange: open the named port at the given baud rate, run the exchange, report
 * success.
 */
namespace PRN0N1117
{
    internal interface ICommand
    {
        bool Execute(string PortName, int BaudRate);
    }
}
