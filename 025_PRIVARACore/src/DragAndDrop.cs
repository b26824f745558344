/*
 * Two drop-position enums; only DropLocation's power-of-two values combine as flags.
 */
using System;

namespace PRIVARA.Core
{
    public enum DropIndicatorPosition { Above, Below, Over, Left, Right, None }

    [Flags]
    public enum DropLocation { Above = 1, Below = 1 << 1, Left = 1 << 2, Right = 1 << 3, Over = 1 << 4, None = 1 << 5 }
}
