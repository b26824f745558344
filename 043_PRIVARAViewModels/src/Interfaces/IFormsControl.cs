/*
 * A form control that view models can hide, enable, disable and bring to front; it raises closing
 * and closed events.
 */
using System;

namespace PRIVARA.ViewModels.Interfaces
{
    public interface IFormsControl
    {
        event EventHandler FormClosed;
        event EventHandler FormClosing;
        object DataContext { get; set; }
        void Hide();
        void EnableForm();
        void DisableForm();
        void BringToFront();
    }
}
