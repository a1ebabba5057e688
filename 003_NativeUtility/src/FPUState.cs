/*
 * Bit values for the control word used by the msvcrt _controlfp function, which
 * NativeMethod.ControlFP takes and returns. Each MCW_ value is the mask covering all bits of its
 * group.
 */
using System;

namespace NativeUtility
{
    /// <summary>
    /// FPU 控制字状态
    /// </summary>
    [Flags]
    public enum FPUState
    {
        //X87 非规格化数控制
        MCW_DN = 50331648,
        DN_SAVE = 0,
        DN_FLUSH = 16777216,

        //X87 计算异常
        MCW_EM = 524319,
        EM_INVALID = 16,
        EM_DENORMAL = 524288,
        EM_ZERODIVIDE = 8,
        EM_OVERFLOW = 4,
        EM_UNDERFLOW = 2,
        EM_INEXACT = 1,

        //X87 投影控制
        MCW_IC = 262144,
        IC_AFFINE = 262144,
        IC_PROJECTIVE = 0,

        //X87 舍入控制
        MCW_RC = 768,
        RC_CHOP = 768,
        RC_UP = 512,
        RC_DOWN = 256,
        RC_NEAR = 0,

        //X87 精度控制
        MCW_PC = 196608,
        PC_24 = 131072,
        PC_53 = 65536,
        /// <summary>
        /// PC_64 is zero, so it is chosen by clearing the MCW_PC bits rather than setting any.
        /// </summary>
        PC_64 = 0,
    }
}
