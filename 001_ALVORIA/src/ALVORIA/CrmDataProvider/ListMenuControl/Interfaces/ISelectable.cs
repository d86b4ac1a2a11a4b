/*
 * Selection contract for list menu controls: a selected event, events for images added and
 * removed, and flags for selection, full-row select and image panel visibility.
 */
using System;

namespace ALVORIA.CrmDataProvider.ListMenuControl.Interfaces
{
    public interface ISelectable
    {
        event ListMenuItem.SelectedEvent OnControlSelected;

        event EventHandler OnImageAdded;
        event EventHandler OnImageRemoved;

        bool IsSelected { get; set; }
        bool FullRowSelect { get; set; }
        /// <summary>
        /// This is read-only, unlike the other three flags.
        /// </summary>
        bool HasImage { get; }
        bool ShowImagePanel { get; set; }
    }
}
