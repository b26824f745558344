/*
 * Wraps a ViewContentStruc record that ties a view to a form or a control, so it can be bound,
 * sorted and compared. The id setters write through to the record, raise change notification and
 * mark the record as changed. Dirty reads and writes the record's Status. When set to true,
 * IsActive and IsSelected report this form's FormsXamlId to the owning UserViewsCl. Ordering and
 * identity come from the view, form and control ids.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Users;

namespace PRIVARA.ViewModels;

public class ViewContentCl : PhdBaseCl<ViewContentCl>, IComparer<ViewContentCl>, IEqualityComparer<ViewContentCl>
{
    private ViewContentStruc _workStruc;

    public int ViewContentId => _workStruc.ViewContentId;

    public int ViewsXamlId
    {
        get
        {
            return _workStruc.ViewsXmalId;
        }
        set
        {
            _workStruc.ViewsXmalId = value;
            RaisePropertyChanged("ViewsXamlId");
            Dirty = RecordStatus.Change;
        }
    }

    public int FormsXamlId
    {
        get
        {
            return _workStruc.FormsXmalId;
        }
        set
        {
            _workStruc.FormsXmalId = value;
            RaisePropertyChanged("FormsXamlId");
            Dirty = RecordStatus.Change;
        }
    }

    public FormTypeEnum FormType
    {
        get
        {
            return _workStruc.FormType;
        }
        set
        {
            _workStruc.FormType = value;
            RaisePropertyChanged("FormType");
            Dirty = RecordStatus.Change;
        }
    }

    public int ControlId
    {
        get
        {
            return _workStruc.ControlId;
        }
        set
        {
            _workStruc.ControlId = value;
            RaisePropertyChanged("ControlId");
            Dirty = RecordStatus.Change;
        }
    }

    public bool IsVisible { get; set; }

    /// <summary>
    /// Setting this to true pushes this form's id to the parent as its active form.
    /// </summary>
    public bool IsActive
    {
        get
        {
            return _isActive;
        }
        // Setting false only clears the local flag and leaves the parent's ActiveForm as it was.
        set
        {
            _isActive = value;
            if (Parent != null && value)
            {
                Parent.ActiveForm = FormsXamlId;
            }
        }
    }

    /// <summary>
    /// Like IsActive, setting this to true reports this form as the parent's selected form.
    /// </summary>
    public bool IsSelected
    {
        get
        {
            return _isSelected;
        }
        set
        {
            _isSelected = value;
            if (Parent != null && value)
            {
                Parent.SelectedForm = FormsXamlId;
            }
        }
    }

    public bool IsUsed
    {
        get
        {
            return _isUsed;
        }
        set
        {
            _isUsed = value;
            RaisePropertyChanged("IsUsed");
        }
    }

    /// <summary>
    /// The value passes through the base setter, and whatever the base ends up holding is stored in
    /// the record. This keeps the getter, which reads the record, consistent with the base.
    /// </summary>
    public override RecordStatus Dirty
    {
        get
        {
            return _workStruc.Status;
        }
        set
        {
            base.Dirty = value;
            _workStruc.Status = base.Dirty;
        }
    }

    private bool _isActive;

    private bool _isSelected;

    private bool _isUsed;

    public UserViewsCl Parent { get; set; }

    /// <summary>
    /// New instances start with an Insert-status record; in design mode no record is created.
    /// </summary>
    public ViewContentCl()
    {
        if (!IsDesignMode())
        {
            _workStruc = new ViewContentStruc
            {
                Status = RecordStatus.Insert
            };
        }
    }

    /// <summary>
    /// The object initializer replaces the constructor's Insert-status record with x, so the
    /// wrapper reports x's own Status.
    /// </summary>
    public static explicit operator ViewContentCl(ViewContentStruc x)
    {
        if (x == null)
        {
            throw new InvalidOperationException();
        }
        return new ViewContentCl
        {
            _workStruc = x
        };
    }

    public static explicit operator ViewContentStruc(ViewContentCl x)
    {
        if (x == null)
        {
            throw new InvalidOperationException();
        }
        return x._workStruc;
    }

    public override void LoadList(SortableObservableCollection<ViewContentCl> pList)
    {
        IncLoading();
        try
        {
        }
        finally
        {
            DecLoading();
        }
    }

    public override void Save(SortableObservableCollection<ViewContentCl> pList)
    {
    }

    public override void Save()
    {
    }

    /// <summary>
    /// Sorts by ViewsXamlId, then by FormsXamlId, with null before any instance. For example, (5,
    /// 2) precedes (5, 7), and both follow (4, 9).
    /// </summary>
    public int Compare(ViewContentCl? x, ViewContentCl? y)
    {
        if (x == null)
        {
            return y == null ? 0 : (-1);
        }
        if (y == null)
        {
            return 1;
        }
        return x.ViewsXamlId.CompareTo(y.ViewsXamlId) switch
        {
            0 => x.FormsXamlId.CompareTo(y.FormsXamlId),
            var num => num,
        };
    }

    public override int CompareTo(ViewContentCl? other)
    {
        return ViewsXamlId.CompareTo(other.ViewsXamlId) switch
        {
            0 => FormsXamlId.CompareTo(other.FormsXamlId),
            var num => num,
        };
    }

    public void ViewChanged()
    {
        RaisePropertyChanged("");
    }

    /// <summary>
    /// Each early return yields false, because it calls Equals on values already found unequal.
    /// When the view and form type match, NonGraph items are compared by ControlId and all others
    /// by FormsXamlId. For example, two NonGraph items with control 3 and forms 1 and 8 are equal.
    /// </summary>
    public bool Equals(ViewContentCl? x, ViewContentCl? y)
    {
        if (!x.ViewsXamlId.Equals(y.ViewsXamlId))
        {
            return x.ViewsXamlId.Equals(y.ViewsXamlId);
        }

        if (x.FormType != y.FormType)
        {
            return x.FormType.Equals(y.FormType);
        }

        var controlX = (x.FormType == FormTypeEnum.NonGraph) ? x.ControlId : x.FormsXamlId;
        var controlY = (y.FormType == FormTypeEnum.NonGraph) ? y.ControlId : y.FormsXamlId;
        return controlX.Equals(controlY);
    }

    public int GetHashCode(ViewContentCl? obj)
    {
        return ViewContentId.GetHashCode();
    }
}
