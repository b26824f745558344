/*
 * Defines the projection segment editor contract and the enums it uses. These choose the value to
 * solve for, the editor kind, check-field indices, and where a new segment is added.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using Infragistics.Windows.Editors;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.Common;


namespace PRIVARA.Graphics.Projections
{
    /// <summary>
    /// Each value except Default is a single bit, starting at 1 &lt;&lt; 1, so values combine with
    /// bitwise OR and bit 0 is unused. Without a Flags attribute, ToString on a combination such as
    /// Qi | Qf prints 6.
    /// </summary>
    public enum SolveForEnum
    {
        Default = 0,
        Qi = 1 << 1,
        Qf = 1 << 2,
        Decline = 1 << 3,
        Volume = 1 << 4,
        EndDate = 1 << 5,
        BFactor = 1 << 6,
        BegDate = 1 << 7,
    }

    public interface ISegmentEditor
    {
        void InitializeSegmentData(SegmentViewModel segment);
        void ClearSegmentData();
        /// <summary>
        /// Both parameters are optional: propertyName defaults to null and recalculate to true.
        /// </summary>
        void SaveChanges(string propertyName = null, bool recalculate = true);
        void OnGraphModified();
        SegmentViewModel Segment { get; }
        ProjectionSegmentEditorType EditorType { get; }
        bool IsInitialized { get; }
        bool UpdatingSegment { get; set; }
        bool RemoveInputError { get; set; }
        bool HasChanges { get; }
        ProjectionBasisEnum ProjectionBasis { get; }
        void UpdateScaledValues();
        void SyncLinkDateWithDal();
        void UpdateLinkedDate();
        void OnEurFlagChanged();
        void ValidateCheckFields();
        void UpdateSegmentVolume(double volume);
        Action<int, bool> InputErrorCallback { get; }
        List<int> PasteValues(List<string[]> data, int? startIndex);
        PropertyChangedEventHandler LinkDatePropertyChangedEventHandler { get; }
        Func<object, ValueEditor, bool> ValidateQiHandler { get; }
        Func<object, ValueEditor, bool> ValidateQfHandler { get; }
    }

    public enum ProjectionSegmentEditorType
    {
        None,
        Default,
        FormulaBox,
        ProjSegment,
        DeckSegment
    }

    // The index of this enum must align with the SamCheckFlagsEnum enum on the server side.
    public enum CheckFldEnum
    {
        QiIC,
        QfIC,
        DeIC,
        VolIC,
        EndIC,
        /// <summary>
        /// BFactIC is pinned to 6, so no member has value 5. QiIC through EndIC take 0 to 4, and
        /// BegIC follows as 7.
        /// </summary>
        BFactIC = 6,
        BegIC
    }

    /// <summary>
    /// Members are listed out of value order, with Cancel as 3, between AtEnd at 2 and After at 4.
    /// </summary>
    public enum AddSegmentActionEnum
    {
        Cancel = 3,
        Before = 1,
        AtEnd = 2,
        After = 4
    }
}
