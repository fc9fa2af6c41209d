/*
 * Pairs an untyped Dict payload with a TcxEventAction; handlers must cast Dict to whatever type
 * the sender used.
 */
using PrireDor.Models.DTO;
using PrireDor.Models.TcxClones;
using System;

namespace PrireDor.Models.Event
{
    public class TransactionEventArgs : EventArgs
    {
        public object Dict { get; set; }

        public TcxEventAction Action { get; set; }
    }
}
