/*
 * Presents one box of the board. Its header and body styling come from the BoxStore entry at the
 * box ID, while its text and edit state come from the same-numbered box of the subject held by
 * SelectedSubjectStore. The text is cached in _text and reloaded when the subject changes, when
 * the box's update timer fires or when the box ID changes. Typed text is written straight into the
 * model and pushed on with TriggerUpdate when the text box loses focus. Box event subscriptions
 * move with each subject or ID change, and Dispose removes all subscriptions. Visibility and edit
 * flags are derived from HelperStore's window type and options.
 */
using SituationBoard.Commands;
using SituationBoard.Models;
using SituationBoard.Stores;
using SituationBoard.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace SituationBoard.ViewModels
{
    public class SituationBoardBoxViewModel : ViewModelBase
    {
        private readonly SelectedSubjectStore _selectedSubjectStore;
        private readonly BoxStore _boxStore;

        /// <summary>
        /// Subject whose boxes supply text and edit state; it is replaced when SelectedSubjectStore
        /// reports a change.
        /// </summary>
        private Subject _selectedSubject;
        /// <summary>
        /// Looked up on every read, so each style getter reflects the current BoxStore entry for
        /// the box ID.
        /// </summary>
        private Box _box
        {
            get
            {
                return _boxStore.BoxCollection[_selectedBoxID];
            }
        }

        public ICommand EditBox { get; }
        public ICommand TextBoxLostFocus { get; }
        public ICommand OpenTypeWindow { get; }

        private int _selectedBoxID;
        /// <summary>
        /// Every set goes through SelectedBoxChanged. Once the constructor has finished, that
        /// method also moves the event subscriptions from the old box to the new one.
        /// </summary>
        public int SelectedBoxID
        {
            get { return _selectedBoxID; }
            set
            {
                SelectedBoxChanged(_selectedBoxID, value);
            }
        }

        public int ColBoxIndex { get; set; }

        public string Title
        {
            get
            {
                return _box.Title;
            }
        }
        public string Head_BG
        {
            get
            {
                return _box.Head_BG;
            }
        }
        public string Head_Color
        {
            get
            {
                return _box.Head_Color;
            }
        }
        public string Head_Font
        {
            get
            {
                return _box.Head_Font;
            }
        }
        public string Head_Font_Weight
        {
            get
            {
                return _box.Head_Font_Weight;
            }
        }
        public double Head_Font_Size
        {
            get
            {
                return _box.Head_Font_Size;
            }
        }

        public string Main_BG
        {
            get
            {
                return _box.Main_BG;
            }
        }
        public string Main_Color
        {
            get
            {
                return _box.Main_Color;
            }
        }
        public string Main_Font
        {
            get
            {
                return _box.Main_Font;
            }
        }
        public string Main_Font_Weight
        {
            get
            {
                return _box.Main_Font_Weight;
            }
        }
        public double Main_Font_Size
        {
            get
            {
                return _box.Main_Font_Size;
            }
        }

        private string _text = "";
        /// <summary>
        /// The getter returns the cached _text. The setter also writes into the subject's box but
        /// raises no change notification; the model's own update is triggered later, on lost focus.
        /// </summary>
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                _selectedSubject.Boxes[SelectedBoxID].Text = value;
            }
        }
        /// <summary>
        /// True for base window type "C", or for "S" when SatelliteCanEditBoxes is set; every other
        /// type hides the button.
        /// </summary>
        public bool ShowStyleEditButton
        {
            get
            {
                if (
                    HelperStore.BaseWindowType == "C" ||
                    (HelperStore.BaseWindowType == "S" && HelperStore.SatelliteCanEditBoxes)
                    )
                { return true; }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Returns Visibility names as strings for the binding to convert. "Hidden" keeps the
        /// element's space in the layout.
        /// </summary>
        public string Editing
        {
            get
            {
                if (_selectedSubject.Boxes[SelectedBoxID].BeingEdited) { return "Visible"; }
                return "Hidden";
            }
        }
        /// <summary>
        /// Any other window type, or a box whose CanEdit is false, gives false.
        /// </summary>
        public bool BoxEditable
        {
            get
            {
                //if window is cint and usecinttypewindow is false show box edit
                //if window is cint and usecinttypewindow is true do not show box edit
                //if window is sat and usecinttypewindow is false show box edit
                if (
                    (_selectedSubject.Boxes[SelectedBoxID].CanEdit) &&
                    (HelperStore.WindowType == "S" || (HelperStore.WindowType == "C" && !HelperStore.UseCintTypeWindow))
                    )
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Editable in the type window only for window type "C"; the UseCintTypeWindow option is
        /// not consulted here.
        /// </summary>
        public bool BoxEditableInTypeWindow
        {
            get
            {
                //only show boxes with BoxEdit as true in typewindow
                if (
                    (_selectedSubject.Boxes[SelectedBoxID].CanEdit) &&
                    HelperStore.WindowType == "C"
                    )
                { return true; }
                return false;
            }
        }
        /// <summary>
        /// Only window type "S" with PrimaryVisibilityIcons on can hide a box. In that case the box
        /// shows only if its ID is in HelperStore.VisibleBoxes, so with VisibleBoxes {0, 2}, box 1
        /// gives false and box 2 gives true.
        /// </summary>
        public bool CINTVisible
        {
            get
            {
                if (HelperStore.WindowType != "S" || !HelperStore.PrimaryVisibilityIcons)
                {
                    return true;
                }
                if (HelperStore.VisibleBoxes.Contains(SelectedBoxID))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// SelectedBoxID is assigned first, while _listenersSet is still false, so
        /// SelectedBoxChanged only stores the ID and does not touch _selectedSubject, which is
        /// still null. The subject and text are loaded next. _listenersSet is set last, so later ID
        /// changes rewire the box events.
        /// </summary>
        public SituationBoardBoxViewModel(int selectedBoxId, int colBoxIndex, BoxStore boxStore, SelectedSubjectStore selectedSubjectStore)
        {
            SelectedBoxID = selectedBoxId;
            _selectedSubjectStore = selectedSubjectStore;
            _boxStore = boxStore;

            _selectedSubject = _selectedSubjectStore.SelectedSubject;
            _text = _selectedSubject.Boxes[SelectedBoxID].Text;

            ColBoxIndex = colBoxIndex;

            EditBox = new RelayCommand(o => OpenEditWindow(), null);
            TextBoxLostFocus = new RelayCommand(o => OnTextBoxLostFocus(), null);
            // The type-window command can execute only while HelperStore.WindowType is "C".
            OpenTypeWindow = new RelayCommand(o => HelperStore.OpenTypeWindow(this), o => CheckWindowType(HelperStore.WindowType));


            _boxStore.BoxesUpdated += RefreshBoxStyles;
            _selectedSubjectStore.SelectedSubjectChanged += _selectedSubjectStore_SelectedSubjectChanged;
            _selectedSubject.Boxes[SelectedBoxID].UpdateTimerElapsed += BoxTimerElapsed;
            _selectedSubject.Boxes[SelectedBoxID].BeingEditedChanged += BoxBeingEditedStatusChanged;
            // These HelperStore events are static, so they keep this instance reachable until
            // Dispose removes the handlers.
            HelperStore.LayoutUpdated += HelperStore_LayoutUpdated;
            HelperStore.OptionsUpdated += HelperStore_OptionsUpdated;
            HelperStore.VisibleBoxesChanged += HelperStore_VisibleBoxesChanged;
            _listenersSet = true;
        }

        /// <summary>
        /// Must mirror every subscription made in the constructor. Box handlers are removed from
        /// the box currently selected, because SelectedBoxChanged and the subject handler keep them
        /// on that box.
        /// </summary>
        protected override void Dispose()
        {
            _boxStore.BoxesUpdated -= RefreshBoxStyles;
            _selectedSubjectStore.SelectedSubjectChanged -= _selectedSubjectStore_SelectedSubjectChanged;
            _selectedSubject.Boxes[SelectedBoxID].UpdateTimerElapsed -= BoxTimerElapsed;
            _selectedSubject.Boxes[SelectedBoxID].BeingEditedChanged -= BoxBeingEditedStatusChanged;
            HelperStore.LayoutUpdated -= HelperStore_LayoutUpdated;
            HelperStore.OptionsUpdated -= HelperStore_OptionsUpdated;
            HelperStore.VisibleBoxesChanged -= HelperStore_VisibleBoxesChanged;

            base.Dispose();
        }

        private void HelperStore_VisibleBoxesChanged()
        {
            OnPropertyChanged(nameof(CINTVisible));
        }

        private void HelperStore_OptionsUpdated()
        {
            OnPropertyChanged(nameof(CINTVisible));
            OnPropertyChanged(nameof(ShowStyleEditButton));
            OnPropertyChanged(nameof(BoxEditable));
        }

        /// <summary>
        /// A layout update can change which boxes are visible, so CINTVisible is re-read.
        /// </summary>
        private void HelperStore_LayoutUpdated(List<Column> obj)
        {
            OnPropertyChanged(nameof(CINTVisible));
        }

        /// <summary>
        /// Handlers are detached from the old subject's box before the subject is replaced;
        /// otherwise the old box's timer would keep updating this view model. Style properties are
        /// not raised because they come from BoxStore, not from the subject.
        /// </summary>
        private void _selectedSubjectStore_SelectedSubjectChanged()
        {
            _selectedSubject.Boxes[SelectedBoxID].UpdateTimerElapsed -= BoxTimerElapsed;
            _selectedSubject.Boxes[SelectedBoxID].BeingEditedChanged -= BoxBeingEditedStatusChanged;
            _selectedSubject = _selectedSubjectStore.SelectedSubject;
            _selectedSubject.Boxes[SelectedBoxID].UpdateTimerElapsed += BoxTimerElapsed;
            _selectedSubject.Boxes[SelectedBoxID].BeingEditedChanged += BoxBeingEditedStatusChanged;
            _text = _selectedSubject.Boxes[SelectedBoxID].Text;

            OnPropertyChanged(nameof(Text));
            OnPropertyChanged(nameof(Editing));
            OnPropertyChanged(nameof(BoxEditable));
            OnPropertyChanged(nameof(BoxEditableInTypeWindow));
        }

        /// <summary>
        /// Text is re-read from the model because the getter only returns the cached _text. The
        /// edit-state properties are re-raised alongside it.
        /// </summary>
        private void BoxTimerElapsed()
        {
            _text = _selectedSubject.Boxes[SelectedBoxID].Text;

            OnPropertyChanged(nameof(Text));
            OnPropertyChanged(nameof(Editing));
            OnPropertyChanged(nameof(BoxEditable));
            OnPropertyChanged(nameof(BoxEditableInTypeWindow));
        }

        private void BoxBeingEditedStatusChanged()
        {
            OnPropertyChanged(nameof(Editing));
            OnPropertyChanged(nameof(BoxEditable));
            OnPropertyChanged(nameof(BoxEditableInTypeWindow));
        }

        bool _listenersSet = false;
        /// <summary>
        /// Before the constructor sets _listenersSet, only the ID is stored. After that, the timer
        /// and edit-status handlers move from the old box to the new one in the same subject, and
        /// the text is reloaded. Every bound property is then raised, since both the BoxStore entry
        /// and the subject box have changed.
        /// </summary>
        private void SelectedBoxChanged(int oldBox, int newBox)
        {
            _selectedBoxID = newBox;
            if (_listenersSet)
            {
                _selectedSubject.Boxes[oldBox].UpdateTimerElapsed -= BoxTimerElapsed;
                _selectedSubject.Boxes[oldBox].BeingEditedChanged -= BoxBeingEditedStatusChanged;
                _selectedSubject.Boxes[newBox].UpdateTimerElapsed += BoxTimerElapsed;
                _selectedSubject.Boxes[newBox].BeingEditedChanged += BoxBeingEditedStatusChanged;

                _text = _selectedSubject.Boxes[SelectedBoxID].Text;

                OnPropertyChanged(nameof(_box));
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(Head_BG));
                OnPropertyChanged(nameof(Head_Color));
                OnPropertyChanged(nameof(Head_Font));
                OnPropertyChanged(nameof(Head_Font_Weight));
                OnPropertyChanged(nameof(Head_Font_Size));
                OnPropertyChanged(nameof(Main_BG));
                OnPropertyChanged(nameof(Main_Color));
                OnPropertyChanged(nameof(Main_Font));
                OnPropertyChanged(nameof(Main_Font_Weight));
                OnPropertyChanged(nameof(Main_Font_Size));
                OnPropertyChanged(nameof(Text));
                OnPropertyChanged(nameof(Editing));
                OnPropertyChanged(nameof(BoxEditable));
                OnPropertyChanged(nameof(BoxEditableInTypeWindow));
                OnPropertyChanged(nameof(CINTVisible));
            }
        }

        /// <summary>
        /// Raises BoxesUpdated on the store. That calls RefreshBoxStyles on every box view model
        /// subscribed to the store, including this one.
        /// </summary>
        public void TriggerBoxUpdateNotification()
        {
            _boxStore.NotifyBoxesUpdated();
        }

        //Box Styles trigger OnPropertyChanged in all SituationBoardBoxViewModels when the style is changed on that column
        public void RefreshBoxStyles()
        {
            OnPropertyChanged(nameof(Title));
            OnPropertyChanged(nameof(Head_BG));
            OnPropertyChanged(nameof(Head_Color));
            OnPropertyChanged(nameof(Head_Font));
            OnPropertyChanged(nameof(Head_Font_Weight));
            OnPropertyChanged(nameof(Head_Font_Size));
            OnPropertyChanged(nameof(Main_BG));
            OnPropertyChanged(nameof(Main_Color));
            OnPropertyChanged(nameof(Main_Font));
            OnPropertyChanged(nameof(Main_Font_Weight));
            OnPropertyChanged(nameof(Main_Font_Size));
        }

        /// <summary>
        /// Opens a non-modal edit window only when the box reports that none is already open. The
        /// window is owned by HelperStore.CintTypeWindow when one exists, else by the application's
        /// main window, and it is kept out of the taskbar.
        /// </summary>
        private void OpenEditWindow()
        {
            if (!_box.IsEditWindowOpen)
            {
                EditBoxWindow box = new EditBoxWindow(_box, _boxStore, false)
                {
                    ShowInTaskbar = false
                };

                box.Owner = HelperStore.CintTypeWindow != null ? HelperStore.CintTypeWindow : System.Windows.Application.Current.MainWindow;
                box.Show();
            }
        }

        /// <summary>
        /// Pushes the text written by the Text setter through the box's TriggerUpdate once focus
        /// leaves the text box.
        /// </summary>
        private void OnTextBoxLostFocus()
        {
            _selectedSubject.Boxes[_selectedBoxID].TriggerUpdate();
        }

        private bool CheckWindowType(string windowtype)
        {
            if (windowtype == "C") { return true; }
            return false;
        }
    }
}
