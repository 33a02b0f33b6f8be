using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using SituationBoard.Commands;
using SituationBoard.Models;
using SituationBoard.Stores;
using SituationBoard.Views;
using SituationBoard.TCP;

namespace SituationBoard.ViewModels
{
    public class EditBoxViewModel : ViewModelBase
    {
        BoxStore _boxstore;
        public bool IsManager { get; set; }

        Box _newBox = new Box();
        Box _oldBox = new Box();
        int _boxID;
        ObservableCollection<Box> _boxesCollection = new ObservableCollection<Box>();
        public ObservableCollection<Box> BoxesCollection
        {
            get { return _boxesCollection; }
        }

        // Editing window
        EditBoxWindow _editBoxWindow;

        // Control if box setup has been saved
        bool _isSaved;
        public bool IsSaved
        {
            get { return _isSaved; }
            set
            {
                _isSaved = value;
                OnPropertyChanged("IsSaved");
            }
        }

        public EditBoxViewModel(Box box, EditBoxWindow editBoxWindow, BoxStore boxStore, bool manager)
        {
            SelectedBox = box;
            _boxID = box.BoxID;
            _editBoxWindow = editBoxWindow;

            _boxstore = boxStore;
            // The store's collection replaces the empty one created at the field, so both refer to
            // the same instance.
            _boxesCollection = _boxstore.BoxCollection;
            _boxstore.BoxesUpdated += _boxstore_BoxesUpdated;

            // Check and store whose editing window
            if (manager)
            {
                IsManager = true;
            }
            else
            {
                box.IsEditWindowOpen = true;
            }

            // Create categories for available fonts
            AvailableFonts = new ObservableCollection<string>
            {
                "Tahoma",
                "Arial",
                "Calibri",
                "Comic Sans MS",
                "Courier New",
                "Franklin Gothic",
                "Georgia",
                "Ink Free",
                "MS Gothic",
                "Segoe",
                "SimSun",
                "Tahoma",
                "Times New Roman"
            };

            // Create categories for available weights
            AvailableWeights = new ObservableCollection<string>
            {
                "Heavy",
                "Bold",
                "Regular",
                "Light"
            };

            // Create categories for available font sizes
            AvailableSizes = new ObservableCollection<string>
            {
                "26",
                "25",
                "24",
                "23",
                "22",
                "21",
                "20",
                "19",
                "18",
                "17",
                "16",
                "15",
                "14",
                "13",
                "12",
                "11",
                "10"
            };

            // No can-execute delegate is passed, so both commands are always enabled.
            SaveBox = new RelayCommand((o) => { SaveButtonClick("SaveButton"); }, null);
            CancelBox = new RelayCommand((o) => { CancelButtonClick("CancelButton"); }, null);
            IsSaved = true;
        }

        /// <summary>
        /// Bindings and the box selector must only be touched on the UI thread, so the refresh is
        /// queued to the dispatcher at Render priority.
        /// </summary>
        private void _boxstore_BoxesUpdated()
        {
            // Update local BoxesCollection
            _boxesCollection = _boxstore.BoxCollection;

            // Update UI
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                // Unsaved edits are kept; the box is read again once they are saved or undone
                if (!IsSaved)
                {
                    return;
                }

                // Update selected box from local collection
                SelectedBox = BoxesCollection[_boxID];

                // Manager box selector controls need to be updated
                if (IsManager)
                {
                    // Clearing ItemsSource first makes the combo box re-read its items even when
                    // the same collection instance is assigned back.
                    _editBoxWindow.CmbBoxList.ItemsSource = null;
                    _editBoxWindow.CmbBoxList.ItemsSource = BoxesCollection;
                    _editBoxWindow.CmbBoxList.SelectedIndex = _boxID;
                    OnPropertyChanged("BoxesCollection");
                    OnPropertyChanged("Title");
                }

                // Update box style
                OnPropertyChanged("SelectedBox");
                RefreshBoxStyle();
            }, DispatcherPriority.Render, null);
        }

        /// <summary>
        /// Selected Box - Selected Box to Edit
        /// </summary>
        public Box SelectedBox
        {
            set
            {
                // A null selection is ignored and the current box stays in place.
                if (value == null)
                {
                    return;
                }

                // _oldBox keeps the incoming instance and _newBox is a separate copy. Edits touch
                // only the copy, so Cancel can rebuild it from _oldBox.
                _boxID = value.BoxID;
                _oldBox = value;
                _newBox = new Box(_oldBox.BoxID, _oldBox.Title, _oldBox.Head_BG, _oldBox.Head_Color,
                    _oldBox.Head_Font, _oldBox.Head_Font_Weight, _oldBox.Head_Font_Size, _oldBox.Main_BG, _oldBox.Main_Color,
                    _oldBox.Main_Font, _oldBox.Main_Font_Weight, _oldBox.Main_Font_Size);
                OnPropertyChanged("SelectedBox");
                // The copy replaces _newBox wholesale, so every bound property must be
                // re-announced.
                RefreshBoxStyle();
                IsSaved = true;
            }
            get { return _newBox; }
        }


        /// <summary>
        /// Title - Edit Title For Selected Box
        ///         Data bound title will immediately update on change
        /// </summary>
        public string Title
        {
            set
            {
                _newBox.Title = value;
                IsSaved = false;
                OnPropertyChanged("Title");
            }
            get { return _newBox.Title; }
        }

        /// <summary>
        /// Header Background Color - Edit Head_BG for Selected Box
        /// </summary>
        public string Head_BG
        {
            set
            {
                _newBox.Head_BG = value;
                IsSaved = false;
                OnPropertyChanged("Head_BG");
            }
            get { return _newBox.Head_BG; }
        }

        /// <summary>
        /// Header Background Color - Edit Head_Color for Selected Box
        /// </summary>
        public string Head_Color
        {
            set
            {
                _newBox.Head_Color = value;
                IsSaved = false;
                OnPropertyChanged("Head_Color");
            }
            get { return _newBox.Head_Color; }
        }

        /// <summary>
        /// Header Font - Edit Head_Font for Selected Box
        /// </summary>
        public string Head_Font
        {
            set
            {
                _newBox.Head_Font = value;
                IsSaved = false;
                OnPropertyChanged("Head_Font");
            }
            get { return _newBox.Head_Font; }
        }

        /// <summary>
        /// Available Fonts
        /// </summary>
        public ObservableCollection<string> AvailableFonts { get; }

        /// <summary>
        /// Header Font Weight - Edit Head_Font_Weight for Selected Box
        /// </summary>
        public string Head_Font_Weight
        {
            set
            {
                _newBox.Head_Font_Weight = value;
                IsSaved = false;
                OnPropertyChanged("Head_Font_Weight");
            }
            get { return _newBox.Head_Font_Weight; }
        }

        /// <summary>
        /// Available Weights
        /// </summary>
        public ObservableCollection<string> AvailableWeights { get; }

        /// <summary>
        /// Header Font Size - Edit Head_Font_Size for Selected Box
        /// </summary>
        public string Head_Font_Size
        {
            set
            {
                // double.Parse throws on non-numeric text and uses the current culture. The preset
                // sizes are whole numbers, so "12" becomes 12.0 and the getter returns "12" again.
                _newBox.Head_Font_Size = double.Parse(value);
                IsSaved = false;
                OnPropertyChanged("Head_Font_Size");
            }
            get { return _newBox.Head_Font_Size.ToString(); }
        }

        /// <summary>
        /// Main Background Color - Edit Main_BG for Selected Box
        /// </summary>
        public string Main_BG
        {
            set
            {
                _newBox.Main_BG = value;
                IsSaved = false;
                OnPropertyChanged("Main_BG");
            }
            get { return _newBox.Main_BG; }
        }

        /// <summary>
        /// Main Text Color - Edit Main_Color for Selected Box
        /// </summary>
        public string Main_Color
        {
            set
            {
                _newBox.Main_Color = value;
                IsSaved = false;
                OnPropertyChanged("Main_Color");
            }
            get { return _newBox.Main_Color; }
        }

        /// <summary>
        /// Main Font - Edit Main_Font for Selected Box
        /// </summary>
        public string Main_Font
        {
            set
            {
                _newBox.Main_Font = value;
                IsSaved = false;
                OnPropertyChanged("Main_Font");
            }
            get { return _newBox.Main_Font; }
        }

        /// <summary>
        /// Main Font Weight - Edit Main_Font_Weight for Selected Box
        /// </summary>
        public string Main_Font_Weight
        {
            set
            {
                _newBox.Main_Font_Weight = value;
                IsSaved = false;
                OnPropertyChanged("Main_Font_Weight");
            }
            get { return _newBox.Main_Font_Weight; }
        }

        /// <summary>
        /// Main Font Size - Edit Main_Font_Size for Selected Box
        /// </summary>
        public string Main_Font_Size
        {
            set
            {
                // Same parsing rule as the header size: only numeric text is accepted.
                _newBox.Main_Font_Size = double.Parse(value);
                IsSaved = false;
                OnPropertyChanged("Main_Font_Size");
            }
            get { return _newBox.Main_Font_Size.ToString(); }
        }

        public ObservableCollection<string> AvailableSizes { get; }

        public string Text { get; set; } =
            "Sample Text - This is how your text will appear within this category.\n\n" +
            "The quick red fox jumped over the lazy brown dog.";

        public ICommand SaveBox { get; }
        /// <summary>
        /// IsSaved is set before the store is notified. The resulting BoxesUpdated re-selects the
        /// box from the store and leaves the flag true either way.
        /// </summary>
        private void SaveButtonClick(Object sender)
        {
            // Flag that box has been saved
            IsSaved = true;

            // Push style to server
            TCPManager.TCPClient?.SendBoxStyle(_newBox);

            // Update store box style
            _boxstore.BoxCollection[_newBox.BoxID].SetBoxStyle(_newBox);
            _boxstore.NotifyBoxesUpdated();

            // Close edit window
            if (!IsManager)
            {
                _editBoxWindow.Close();
            }
            else
            {
                _ = MessageBox.Show(_editBoxWindow, "Category saved", "836 Situation Board", MessageBoxButton.OK);
            }

        }

        public ICommand CancelBox { get; }
        private void CancelButtonClick(Object sender)
        {
            // With nothing unsaved there is nothing to undo, so no prompt is shown.
            if (IsSaved == false)
            {
                if (MessageBox.Show(_editBoxWindow, "Are you sure you want to undo your changes?",
                    "836 Situation Board", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    // Reset new box style to old box
                    SelectedBox = _oldBox;
                }
            }
        }

        public void DoneEditing()
        {
            _boxstore.BoxesUpdated -= _boxstore_BoxesUpdated;

            // Only non-manager windows set the editing flag, so only they clear it.
            if (IsManager == false)
            {
                _oldBox.IsEditWindowOpen = false;
            }
        }

        /// <summary>
        /// Each setter notifies only its own property; this re-announces all of them after _newBox
        /// is replaced.
        /// </summary>
        private void RefreshBoxStyle()
        {
            OnPropertyChanged("Title");
            OnPropertyChanged("Head_BG");
            OnPropertyChanged("Head_Color");
            OnPropertyChanged("Head_Font");
            OnPropertyChanged("Head_Font_Weight");
            OnPropertyChanged("Head_Font_Size");
            OnPropertyChanged("Main_BG");
            OnPropertyChanged("Main_Color");
            OnPropertyChanged("Main_Font");
            OnPropertyChanged("Main_Font_Weight");
            OnPropertyChanged("Main_Font_Size");
        }
    }
}
