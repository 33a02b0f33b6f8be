/*
 * Keeps the current layout's columns and one view model per column, index-aligned so every move is
 * applied to both. Init must run first: it loads layouts from LayoutData, picks one and subscribes
 * to HelperStore's layout events. Local layout changes are sent over TCP as an "LO" message, and
 * layouts arriving through HelperStore.LayoutUpdated replace the columns unless the window type
 * and options reject them. Hidden columns are kept behind the visible ones by moving them to index
 * 4.
 */
using SituationBoard.Data;
using SituationBoard.Models;
using SituationBoard.TCP;
using SituationBoard.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SituationBoard.Stores
{
    public class ColumnsStore : ViewModelBase
    {
        private BoxStore _boxStore;
        private SelectedSubjectStore _selectedSubjectStore;
        private ColumnLayout _currentLayout;

        public delegate void ColumnLayoutChange();
        public event ColumnLayoutChange ColumnLayoutChanged;

        /// <summary>
        /// When true, lets the next incoming layout through on an "S" window even with
        /// ApplyLayoutToAll off; PrimaryLayoutUpdated resets it once a layout is applied.
        /// </summary>
        public bool GetLayoutRequested { get; set; } = false;

        public ObservableCollection<Column> ColumnCollection { get {

                return _currentLayout.Columns;
            } }
        public ObservableCollection<SituationBoardColumnViewModel> ColumnViewModels { get; private set; }  = new ObservableCollection<SituationBoardColumnViewModel>();
        

        public ColumnsStore()
        {
        }

        /// <summary>
        /// A layoutnum past the loaded layouts, such as 7 with three loaded, falls back to the
        /// first layout and to CurrentLayout 1. View models are built after the layout is chosen,
        /// since their count follows ColumnCollection.
        /// </summary>
        public void Init(BoxStore boxstore, SelectedSubjectStore selectedSubjectStore, int layoutnum = 1)
        {
            _boxStore = boxstore;
            _selectedSubjectStore = selectedSubjectStore;

            LayoutData.GetLayouts();
            LayoutData.CurrentLayout = layoutnum;
            try
            {
                _currentLayout = LayoutData.Layouts[layoutnum - 1];
            }
            catch (ArgumentOutOfRangeException)
            {
                _currentLayout = LayoutData.Layouts[0];
                LayoutData.CurrentLayout = 1;
            }

            ColumnViewModels = GenerateViewModels();

            ColumnLayoutChanged += ColumnsStore_ColumnLayoutChanged;

            HelperStore.LayoutUpdated += PrimaryLayoutUpdated;
            HelperStore.LayoutRequested += LayoutRequested;
        }

        // We know we're the satellite, which can request a layout
        private void LayoutRequested()
        {
            SendLayoutToServer();
        }

        // Works for primary and satellite
        // IMPORTANT: use ApplyLayoutToAll to find out if we _always_ update our layout, or only on request
        private void PrimaryLayoutUpdated(List<Column> newlayout)
        {
            // An incoming layout is dropped on a "C" window unless SatelliteCanSetLayout is on,
            // and on an "S" window unless ApplyLayoutToAll is on or a layout was requested; any
            // other type, such as "R", accepts it.
            if ((HelperStore.BaseWindowType == "C" && !HelperStore.SatelliteCanSetLayout) || (HelperStore.BaseWindowType == "S" && !HelperStore.ApplyLayoutToAll && !GetLayoutRequested))
            {
                return;
            }

            GetLayoutRequested = false;

            // Columns are replaced in place and the view model at each index is updated, so
            // ColumnViewModels must already hold at least as many entries as the new layout.
            ColumnCollection.Clear();
            for (int i = 0; i < newlayout.Count; i++)
            {
                ColumnCollection.Add(newlayout[i]);
                ColumnViewModels[i].UpdateColumn(newlayout[i]);
            }

            this.OnPropertyChanged("ColumnCollection");
            this.OnPropertyChanged("ColumnViewModels");

            LayoutData.CurrentLayoutChanged = false;
        }

        /// <summary>
        /// Runs on ColumnLayoutChanged, and only a connected "C" window with a layout sends. After
        /// the leading "LO" entry, each column becomes one string of Visible, Box1, Box2 or NULL,
        /// width, top and bottom joined by ":&gt;&lt;:". A visible column whose Box1 is 3 and Box2
        /// is null therefore starts 1:&gt;&lt;:3:&gt;&lt;:NULL:&gt;&lt;:.
        /// </summary>
        private void ColumnsStore_ColumnLayoutChanged()
        {
            // if layout is null or we're not connected, don't send a layout
            if (_currentLayout == null || TCPManager.TCPClient == null || HelperStore.BaseWindowType != "C")
            {
                return;
            }

            string separator = ":><:";
            List<string> toSend = new List<string>() { "LO" };
            foreach (Column col in _currentLayout.Columns)
            {
                string str = "";
                str += col.Visible.ToString() + separator;
                str += col.Box1.ToString() + separator;
                if (col.Box2 != null)
                {
                    str += (col.Box2 != null ? col.Box2.ToString() : "NULL");
                }
                else
                {
                    str += "NULL";
                }
                str += separator + col.WidthValue.ToString() + separator + col.TopValue.ToString() + separator + col.BottomValue.ToString();

                toSend.Add(str);
            }

            TCPManager.TCPClient?.SendMessage(toSend.ToArray());
        }

        /// <summary>
        /// Passes each view model its index i in ColumnCollection; rerun it whenever the layout is
        /// swapped.
        /// </summary>
        public ObservableCollection<SituationBoardColumnViewModel> GenerateViewModels()
        {
            ObservableCollection<SituationBoardColumnViewModel> vms = new ObservableCollection<SituationBoardColumnViewModel>();
            for (int i = 0; i < this.ColumnCollection.Count; i++)
            {
                vms.Add(new SituationBoardColumnViewModel(i, this, _boxStore, _selectedSubjectStore));
            }
            return vms;
        }

        /// <summary>
        /// Offers to save unsaved edits, then switches by position, with layoutnum 1 meaning
        /// Layouts[0].
        /// </summary>
        public void ChangeCurrentLayout(int layoutnum)
        {
            if (LayoutData.CurrentLayoutChanged)
            {
                if (MessageBox.Show(App.Current.MainWindow, "This layout has been modified. Do you wish to save before changing?", "836 Situation Board", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    SaveColumns();
                }
            }

            bool okay = true;
            try
            {
                _currentLayout = LayoutData.Layouts[layoutnum - 1];
                LayoutData.CurrentLayout = layoutnum;
            }
            catch (ArgumentOutOfRangeException)
            {
                // With nothing loaded, layouts are fetched again; a non-empty return is an error
                // text, which is shown to the user, and the switch is abandoned.
                if (LayoutData.Layouts.Count < 1)
                {
                    string ret = LayoutData.GetLayouts();
                    if (ret != "")
                    {
                        MessageBox.Show(App.Current.MainWindow, "Error retrieving layout data:\n" + ret, "836 Situation Board", MessageBoxButton.OK, MessageBoxImage.Error);
                        okay = false;
                    }
                    else if (layoutnum <= LayoutData.Layouts.Count)
                    {
                        _currentLayout = LayoutData.Layouts[layoutnum - 1];
                        LayoutData.CurrentLayout = layoutnum;
                    }
                }

                // Past the end, layouts are renumbered 1, 2, 3 in list order, and the one whose
                // old LayoutID is layoutnum is selected under its new number. For example, IDs 1,
                // 3, 4 with layoutnum 4 become 1, 2, 3, selecting layout 3. With no match,
                // _currentLayout stays unchanged.
                if (LayoutData.Layouts.Count < layoutnum)
                {
                    int startingpoint = 1;
                    foreach (ColumnLayout layout in LayoutData.Layouts)
                    {
                        if (layout.LayoutID == layoutnum)
                        {
                            if (layout.LayoutID != startingpoint) layout.LayoutID = startingpoint;
                            _currentLayout = layout;
                            LayoutData.CurrentLayout = startingpoint;
                        }
                        else
                        {
                            if (layout.LayoutID != startingpoint) layout.LayoutID = startingpoint;
                        }
                        startingpoint++;
                    }
                }
            }

            if (okay)
            {
                ColumnViewModels = GenerateViewModels();
                this.OnPropertyChanged("_currentLayout");
                this.OnPropertyChanged("ColumnCollection");
                this.OnPropertyChanged("ColumnViewModels");
                // Goes through ColumnsStore_ColumnLayoutChanged, which Init subscribed, so the new
                // layout is sent only from a connected "C" window.
                ColumnLayoutChanged?.Invoke(); // tell the TCP client layout changed
                LayoutData.CurrentLayoutChanged = false;
            }
        }

        public void SaveColumns()
        {
            SortColumnsByVisible();
            LayoutData.SaveLayout(true);
        }

        /// <summary>
        /// Finds the view model by reference, marks it hidden, and moves it and its column to index
        /// 4 together, which needs at least five columns. The guard keeps the sole visible column
        /// shown when it is the first one.
        /// </summary>
        public void HideColumn(SituationBoardColumnViewModel toHide)
        {
            int index = 0;
            for (int i = 0; i < ColumnViewModels.Count; i++)
            {
                if (ColumnViewModels[i] == toHide)
                {
                    index = i;
                }
            }

            if (index == 0 && CheckVisibleColumns() == 1) return;

            ColumnViewModels[index].ColVisible = 0;
            ColumnViewModels.Move(index, 4);
            ColumnCollection.Move(index, 4);
        }

        // Checks and returns the number of columns visible
        public int CheckVisibleColumns()
        {
            int visableCnt = 0;
            foreach (SituationBoardColumnViewModel vm in ColumnViewModels)
            {
                if (vm.ColVisible == 1)
                {
                    visableCnt++;
                }
            }
            return visableCnt;
        }

        /// <summary>
        /// Scans the first visibleCnt positions, moves the first hidden one found to index 4 and
        /// rescans, until those positions are all visible. For example, visibility 0,1,1,0,1 with
        /// three visible becomes 1,1,0,1,0, then 1,1,1,0,0. With no visible columns the loop ends
        /// at once.
        /// </summary>
        public void SortColumnsByVisible()
        {
            int visibleCnt = CheckVisibleColumns();

            bool isSorted = false;
            while (!isSorted)
            {
                int i = 0;
                bool foundHidden = false;
                for (; !foundHidden && i < visibleCnt; i++)
                {
                    if (ColumnViewModels[i].ColVisible == 0)
                    {
                        ColumnViewModels.Move(i, 4);
                        ColumnCollection.Move(i, 4);
                        foundHidden = true;
                    }
                }

                if (i == visibleCnt && !foundHidden)
                {
                    isSorted = true;
                }
            }
        }

        /// <summary>
        /// Answers HelperStore.LayoutRequested with the same "LO" message that
        /// ColumnsStore_ColumnLayoutChanged builds, but without checking the window type.
        /// </summary>
        public void SendLayoutToServer()
        {
            if (TCPManager.TCPClient == null || _currentLayout == null) return;

            string separator = ":><:";
            List<string> toSend = new List<string>() { "LO" };
            foreach (Column col in _currentLayout.Columns)
            {
                string str = "";
                str += col.Visible.ToString() + separator;
                str += col.Box1.ToString() + separator;
                if (col.Box2 != null)
                {
                    str += (col.Box2 != null ? col.Box2.ToString() : "NULL");
                }
                else
                {
                    str += "NULL";
                }
                str += separator + col.WidthValue.ToString() + separator  + col.TopValue.ToString() + separator + col.BottomValue.ToString();

                toSend.Add(str);
            }

            TCPManager.TCPClient?.SendMessage(toSend.ToArray());
        }
    }
}
