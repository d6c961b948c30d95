/*
 * Carries a card number that SDK matched in its loaded list to CardReceived handlers.
 */
using System;

namespace PRN0N1117
{
    public class CardEventArgs : EventArgs
    {
        public string Number
        {
            get;
            set;
        }

        public CardEventArgs(string Number)
        {
            this.Number = Number;
        }
    }
}
