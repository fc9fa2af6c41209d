/*
 * Serializable enum with a single member, Undefined, fixed at 0.
 */
using System;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public enum DocumentType
    {
        Undefined = 0
    }
}
