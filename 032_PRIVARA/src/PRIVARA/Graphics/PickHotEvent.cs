/*
 * Enumerations for graph hot points: their position on a segment, their drawn style, and the hot
 * event type. Each enum begins with None, so its default value is None.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Graphics
{
    public enum HotPointPosition
    {
        None,
        Left,
        Middle,
        Right
    }

    public enum HotPointStyle
    {
        None,
        Rectangle,
        BetaBend,
        SedmBend
    }

    public enum HotEventTypeEnum
    {
        None,
        VarTextComment,
        LeftProjectionPt,
        MidProjectionPt,
        RightProjectionPt,
        CullData,
        MultiPoint,
        TableComment,
        YAxisNumber,
        XAxisNumber,
        WalkPoint,
        BetaBend,
        YAxisLabel,
    }
}
