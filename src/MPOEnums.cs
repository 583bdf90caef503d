/*
 * Declares twelve transmit-channel flags, one bit each, so any set of channels fits in a short,
 * plus resource-type codes numbered from zero.
 */
using System;

namespace ZALRONEX.MPO
{
    [Flags]
    public enum MPOChannel
    {
        TX1 = 1,
        TX2 = 2,
        TX3 = 4,
        TX4 = 8,
        TX5 = 16,
        TX6 = 32,
        TX7 = 64,
        TX8 = 128,
        TX9 = 256,
        TX10 = 512,
        TX11 = 1024,
        TX12 = 2048,
    }

    /// <summary>
    /// Defines values that identify zalronex resource types.
    /// </summary>
    public enum VMPO_ZalronexResourceTypeE
    {
        THM = 0,
        TLM,
        PFRXML,
        HM,
        LM
    }
}
