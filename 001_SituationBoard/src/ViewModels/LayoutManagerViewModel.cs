/*
 * Backs the layout manager window. It lists the saved column layouts from LayoutData, tracks which
 * one is selected, and lets the user apply, preview, add, rename or delete layouts. The selection
 * is kept as a 1-based layout ID in selected, while the list binds to the 0-based SelectedIndex.
 * Every action that moves away from the selected layout first calls ProcessRename, so an unsaved
 * name in the window's RenameBox is saved, discarded, or the action is cancelled. On cancel, focus
 * goes back to RenameBox with the caret at the end. Layout changes reach the board through
 * ColumnsStore.ChangeCurrentLayout.
 */
using SituationBoard.Commands;
using SituationBoard.Data;
using SituationBoard.Models;
using SituationBoard.Stores;
using SituationBoard.Views;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace SituationBoard.ViewModels
{
    class LayoutManagerViewModel : ViewModelBase
    {
        private readonly LayoutManagerWindow _window;
        private readonly ColumnsStore _columnsStore;

        private bool renameToggled = false;

        /// <summary>
        /// Holds the selected layout's 1-based ID, which SelectedIndex converts, so ID 3 is list
        /// position 2. Code here that indexes lists by ID - 1 relies on IDs matching position plus
        /// one.
        /// </summary>
        private int selected = 1;
        public int SelectedIndex
        {  
            get
            {
                return selected - 1;
            }
            set
            {
                // Setting the index that is already selected does nothing, so no rename prompt and
                // no layout switch happen.
                if (value == selected -1) { return; }
                int oldSelected = selected;

                // Out-of-range values are clamped. With 4 layouts, 7 becomes 3 and -2 becomes 0.
                if (value >= ColumnLayouts.Count) { value = ColumnLayouts.Count - 1; }
                if (value < 0) { value = 0; }
                selected = value + 1;

                // ProcessRename runs before SelectedLayout is reassigned. This way a pending name
                // is compared with, and saved to, the layout that was being renamed rather than
                // the newly picked one.
                if (ProcessRename())
                {
                    SelectedLayout = ColumnLayouts[value];
                    // selected is then taken from the layout's own ID rather than from its
                    // position.
                    selected = SelectedLayout.LayoutID;

                    OnPropertyChanged(nameof(SelectedLayout));
                    OnPropertyChanged(nameof(SelectedIndex));
                    
                    // With preview on, every selection change is applied to the board at once.
                    if (PreviewToggled)
                    {
                        _columnsStore.ChangeCurrentLayout(selected);
                    }
                }
                else
                {
                    //Fixes resetting SelectedIndex changing the selected when using the keyboard
                    Application.Current.Dispatcher.BeginInvoke(new System.Action(() => {
                        // Queued at ContextIdle so it runs after the list view's pending input and
                        // binding work. Restoring selected and re-raising SelectedIndex then moves
                        // the list back to the old layout, and the rename edit continues.
                        selected = oldSelected;
                        OnPropertyChanged(nameof(SelectedIndex));
                        _window.RenameBox.Focus();
                        _window.RenameBox.Select(_window.RenameBox.Text.Length, 0);
                    }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                }
            }
        }

        public ColumnLayout SelectedLayout { get; set; }
        public ICommand SetLayoutCommand { get; }
        public ICommand RenameLayoutCommand { get; }
        public ICommand AddLayoutCommand { get; }
        public ICommand DeleteLayoutCommand { get; }
        public ICommand PreviewLayoutCommand { get; }

        public ObservableCollection<ColumnLayout> ColumnLayouts { get; set; }

        public bool PreviewToggled { get; set; }
        public bool RenameToggled
        {
            get
            {
                return renameToggled;
            }
            set
            {
                renameToggled = value;
                OnPropertyChanged(nameof(RenameToggled));
            }
        }

        /// <summary>
        /// Loads the layouts and selects LayoutData.CurrentLayout; with current layout 3,
        /// SelectedLayout becomes ColumnLayouts[2]. Delete can execute only while more than one
        /// layout exists.
        /// </summary>
        public LayoutManagerViewModel(LayoutManagerWindow layoutmanagerwindow, ColumnsStore columnStore)
        {
            _window = layoutmanagerwindow;
            _columnsStore = columnStore;
            ColumnLayouts = GetColumnLayouts();
            selected = LayoutData.CurrentLayout;
            SelectedLayout = ColumnLayouts[SelectedIndex];

            SetLayoutCommand = new RelayCommand(o => SetLayout(), null);
            RenameLayoutCommand = new RelayCommand(o => RenameLayout(), null);
            AddLayoutCommand = new RelayCommand(o => AddLayout(), null);
            DeleteLayoutCommand = new RelayCommand(o => DeleteLayout(), x => ColumnLayouts.Count > 1);
            PreviewLayoutCommand = new RelayCommand(o => PreviewLayout(), null);
        }

        /// <summary>
        /// Applies the selected layout and closes the window. If the user cancels the
        /// pending-rename prompt, the window stays open with RenameBox focused instead.
        /// </summary>
        public void SetLayout()
        {
            if (!ProcessRename())
            {
                _window.RenameBox.Focus();
                _window.RenameBox.Select(_window.RenameBox.Text.Length, 0);
                return;
            }
            _columnsStore.ChangeCurrentLayout(selected);
            _window.Close();
        }

        /// <summary>
        /// Acts as a toggle. The first call enters rename mode and focuses RenameBox with the caret
        /// at the end. The second call saves the typed name without a prompt, because fromCommand
        /// is true.
        /// </summary>
        public void RenameLayout()
        {
            if (!RenameToggled)
            {
                RenameToggled = true;
                _window.RenameBox.Focus();
                _window.RenameBox.Select(_window.RenameBox.Text.Length, 0);
            }
            else
            {
                ProcessRename(true);
            }
        }

        public void AddLayout()
        {
            if (!ProcessRename())
            {
                _window.RenameBox.Focus();
                _window.RenameBox.Select(_window.RenameBox.Text.Length, 0);
                return;
            }

            // AddLayout reports success with an empty string and otherwise returns the error text
            // shown below.
            string ex = LayoutData.AddLayout();
            if(ex == "")
            {
                // The collection is rebuilt and replaced, so ColumnLayouts must be re-raised for
                // the list to see the new entry.
                ColumnLayouts = GetColumnLayouts();
                OnPropertyChanged(nameof(ColumnLayouts));

                // Selecting the last entry goes through the SelectedIndex setter, which succeeds
                // because ProcessRename just ended rename mode. The list view's index is set as
                // well. Then " N" is appended to RenameBox, with N the new count (" 4" for a
                // fourth layout), and rename mode starts so the suggested name can be edited.
                SelectedIndex = ColumnLayouts.Count - 1;
                _window.lvLayouts.SelectedIndex = SelectedIndex;
                _window.RenameBox.AppendText(" " + ColumnLayouts.Count.ToString());
                RenameLayout();
            }
            else
            {
                MessageBox.Show(_window, "Error generating layout: \n" + ex, "836 Situation Board", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public void DeleteLayout()
        {
            // Deletes only after a Yes. On success the list is reloaded and the selection is moved
            // to the first entry.
            if (MessageBox.Show("Do you wish to delete " + SelectedLayout.LayoutName + "?", "836 Situation Board", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // DeleteLayout follows the same empty-string-on-success rule as AddLayout.
                string ex = LayoutData.DeleteLayout(SelectedLayout.LayoutID);
                if (ex == "")
                {
                    ColumnLayouts = GetColumnLayouts();
                    SelectedIndex = 0;
                    OnPropertyChanged(nameof(ColumnLayouts));
                }
                else
                {
                    MessageBox.Show(_window, "Error deleting layout: \n" + ex, "836 Situation Board", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Toggles live preview. Turning it on applies the selected layout at once if it is not
        /// already LayoutData.CurrentLayout. Turning it off only stops later selections from being
        /// applied and leaves the board on the layout it shows.
        /// </summary>
        public void PreviewLayout()
        {
            PreviewToggled = !PreviewToggled;

            if (PreviewToggled)
            {
                if (LayoutData.CurrentLayout != selected)
                {
                    if (!ProcessRename())
                    {
                        _window.RenameBox.Focus();
                        _window.RenameBox.Select(_window.RenameBox.Text.Length, 0);
                        return;
                    }
                    _columnsStore.ChangeCurrentLayout(selected);
                }
            }

            OnPropertyChanged(nameof(PreviewToggled));
        }

        /// <summary>
        /// Copies LayoutData.Layouts into a new collection on each call. Callers replace
        /// ColumnLayouts with it and raise the change themselves.
        /// </summary>
        private ObservableCollection<ColumnLayout> GetColumnLayouts()
        {
            ObservableCollection<ColumnLayout> columnlayouts = new ObservableCollection<ColumnLayout>();
            foreach(ColumnLayout cl in LayoutData.Layouts)
            {
                columnlayouts.Add(cl);
            }
            return columnlayouts;
        }

        /// <summary>
        /// Returns false only when all of these hold: rename mode is on, RenameBox differs from the
        /// selected layout's name, the call is not from the rename command, and the user picks
        /// Cancel. Callers then abort and refocus RenameBox. Yes saves the name and No discards it,
        /// and both end rename mode. Outside rename mode it returns true and does nothing.
        /// </summary>
        private bool ProcessRename(bool fromCommand = false)
        {
            //Don't allow users to use 'arrow' selecting while editing
            //else they waste time testing out the layouts when they
            //meant to save the name with the 'save' button
            if (RenameToggled)
            {
                bool nameChanged = _window.RenameBox.Text != SelectedLayout.LayoutName;
                bool save = false;

                if (nameChanged)
                {
                    if (fromCommand) { save = true; }
                    else
                    {
                        MessageBoxResult result = MessageBox.Show(_window, "Layout name has not been saved. Do you want to save it before continuing?", "836 Situation Board", MessageBoxButton.YesNoCancel);
                        if (result == MessageBoxResult.Yes) { save = true; }
                        if (result == MessageBoxResult.No) { save = false; }
                        if (result == MessageBoxResult.Cancel) { return false; }
                    }                    
                }

                if(save)
                {
                    SelectedLayout.LayoutName = _window.RenameBox.Text;
                    LayoutData.SaveLayout(false, SelectedLayout);
                    // The shared LayoutData.Layouts entry is found at position LayoutID - 1, so
                    // renaming layout 2 updates Layouts[1].
                    LayoutData.Layouts[SelectedLayout.LayoutID - 1].LayoutName = _window.RenameBox.Text;
                    ColumnLayouts = GetColumnLayouts();
                    OnPropertyChanged(nameof(ColumnLayouts));
                }

                RenameToggled = false;
            }
            return true;
        }
    }
}
