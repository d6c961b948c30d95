/*
 * Lifecycle states of a command. UpCard.Executed treats the last two as finished.
 */
namespace PRN0N1117
{
    internal enum CommandStatus
    {
        None,
        Executing,
        ExecutedSuccessfully,
        FailToExecute
    }
}
