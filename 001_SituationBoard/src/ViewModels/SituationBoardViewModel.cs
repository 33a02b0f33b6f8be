/*
 * Acts as the top-level board view model. It holds the person selector and column list child view
 * models, exposes commands for layout and box management, and handles the TCP link. Layout-sharing
 * options live in static HelperStore fields. Each option setter updates HelperStore, sends an "ST"
 * message with an option code and the new value through TCPManager.TCPClient, and re-raises every
 * property whose getter depends on it. The view model also listens to the static TCPStatusChanged
 * and OptionsUpdated events. These keep the connection indicator and option checkboxes current
 * when changes come from elsewhere. Window type codes from HelperStore.BaseWindowType decide which
 * options apply.
 */
using System.Windows;
using System.Windows.Input;
using SituationBoard.Commands;
using SituationBoard.Models;
using SituationBoard.Stores;
using SituationBoard.TCP;
using SituationBoard.Views;
using RelayCommand = SituationBoard.Commands.RelayCommand;

namespace SituationBoard.ViewModels;

public class SituationBoardViewModel : ViewModelBase
{
    private ColumnsStore _columnsStore = null!;
    private BoxStore _boxStore = null!;
    /// <summary>
    /// Raised on every IsEditEnabled set, including when the value is unchanged.
    /// </summary>
    public event Action? LayoutEditToggled;

    public SituationBoardPersonSelectorViewModel SituationBoardPersonSelectorViewModel { get; }
    public SituationBoardColumnListViewModel SituationBoardColumnListViewModel { get; }

    /// <summary>
    /// Both window fields hold at most one open instance; the Closed handlers reset them to null so
    /// the command can open a new one.
    /// </summary>
    private LayoutManagerWindow? layoutManagerWindow;
    private EditBoxWindow? editBoxWindow;

    private bool _editEnabled;

    public bool IsEditEnabled
    {
        get { return _editEnabled; }
        set
        {
            _editEnabled = value;
            OnPropertyChanged(nameof(IsEditEnabled));
            LayoutEditToggled?.Invoke();
            // When BaseWindowType is "C", leaving edit mode pushes the layout to the server. This
            // also happens through SaveColumns, SaveDefaultBoxes and HelperStore_OptionsUpdated.
            if (HelperStore.BaseWindowType == "C" && !value)
            {
                _columnsStore.SendLayoutToServer();
            }
        }
    }

    public int TCPConnection
    {
        get
        {
            // Maps the client state to 2, 1 or 0; a null client always reads as 0.
            if (TCPManager.TCPClient != null && TCPManager.TCPClient.TCPConnected) return 2; //Connected
            if (TCPManager.TCPClient != null && TCPManager.TCPClient.TCPConnecting) return 1; //Connecting
            return 0; //Not Connected
        }
    }

    public bool LayoutToAll
    {
        get { return HelperStore.ApplyLayoutToAll; }
        set
        {
            // The confirmation prompt appears only when switching from off to on; switching off,
            // or setting the current value again, skips it.
            if (!HelperStore.ApplyLayoutToAll)
            {
                // if were trying to turn it on
                if (value)
                {
                    // if they don't mean it, set back to false
                    if (MessageBox.Show(Application.Current.MainWindow,
                            "Do you wish to apply your layout to all satellite machines?",
                            "836 Situation Board", MessageBoxButton.YesNo, MessageBoxImage.Question) ==
                        MessageBoxResult.No)
                    {
                        // Re-raising the notice makes the bound control read back the unchanged
                        // false value, so a declined prompt reverts the checkbox.
                        OnPropertyChanged(nameof(LayoutToAll));
                        return;
                    }

                    // turn off satellite permissions
                    HelperStore.SatelliteCanEditBoxes = false;
                    HelperStore.SatelliteCanSetLayout = false;
                }
            }

            // set value
            HelperStore.ApplyLayoutToAll = value;

            // send update
            string[] res = { "ST", "O1", value.ToString() };
            // A null client skips the send, but the value is still stored locally.
            TCPManager.TCPClient?.SendMessage(res);

            if (value)
            {
                _columnsStore.SendLayoutToServer();
            }

            // Every option property reads LayoutToAll or the satellite flags just changed, so all
            // are refreshed together.
            OnPropertyChanged(nameof(LayoutToAll));
            OnPropertyChanged(nameof(SatelliteCanSend));
            OnPropertyChanged(nameof(SatelliteEditBoxes));
            OnPropertyChanged(nameof(CanSatEditLayout));
            OnPropertyChanged(nameof(CanSatSendLayout));
            OnPropertyChanged(nameof(CanSatEditBoxes));
        }
    }

    public bool SatelliteCanSend
    {
        get
        {
            // While LayoutToAll is on, this reads false whatever SatelliteCanSetLayout holds.
            if (LayoutToAll) return false;
            return HelperStore.SatelliteCanSetLayout;
        }
        set
        {
            HelperStore.SatelliteCanSetLayout = value;
            string[] res = { "ST", "O2", value.ToString() };
            TCPManager.TCPClient?.SendMessage(res);
            OnPropertyChanged(nameof(SatelliteCanSend));
            OnPropertyChanged(nameof(CanSatSendLayout));
        }
    }

    public bool SatelliteEditBoxes
    {
        get { return HelperStore.SatelliteCanEditBoxes; }
        set
        {
            HelperStore.SatelliteCanEditBoxes = value;
            string[] res = { "ST", "O3", value.ToString() };
            TCPManager.TCPClient?.SendMessage(res);
            OnPropertyChanged(nameof(SatelliteEditBoxes));
            OnPropertyChanged(nameof(CanSatEditBoxes));
        }
    }

    public bool CanSatEditLayout
    {
        get
        {
            // False only when BaseWindowType is not "C" and LayoutToAll is on.
            if (HelperStore.BaseWindowType != "C" && LayoutToAll) return false;
            return true;
        }
    }

    public bool CanSatSendLayout
    {
        get
        {
            // True only for BaseWindowType "S" with SatelliteCanSend true, so it is false whenever
            // LayoutToAll is on.
            if (HelperStore.BaseWindowType == "S" && SatelliteCanSend)
                return true;
            return false;
        }
    }

    public bool CanSatEditBoxes
    {
        get
        {
            // Only BaseWindowType "S" is restricted; every other type may edit boxes.
            if (HelperStore.BaseWindowType == "S" && !SatelliteEditBoxes)
                return false;
            return true;
        }
    }

    public bool ShowVisibilityIcons
    {
        get { return HelperStore.PrimaryVisibilityIcons; }
        set
        {
            HelperStore.PrimaryVisibilityIcons = value;
            // NotifyOptionsUpdated also reaches HelperStore_OptionsUpdated in this class, which
            // refreshes the option properties.
            HelperStore.NotifyOptionsUpdated();


            OnPropertyChanged(nameof(ShowVisibilityIcons));
        }
    }

    public bool UseCintWindow
    {
        get { return HelperStore.UseCintTypeWindow; }
        set
        {
            HelperStore.UseCintTypeWindow = value;
            OnPropertyChanged(nameof(UseCintWindow));
            HelperStore.NotifyOptionsUpdated();
            // The current CintTypeWindow is closed after the change, and only when one exists.
            HelperStore.CintTypeWindow?.Close();
        }
    }

    public bool TrainingMode
    {
        get { return HelperStore.TutorialModeEnabled; }
        set
        {
            HelperStore.TutorialModeEnabled = value;
            OnPropertyChanged(nameof(TrainingMode));
        }
    }


    public ICommand ToggleLayoutEditCommand { get; }
    public ICommand ViewLayouts { get; }
    public LoadLayout LoadLayoutCommand { get; }

    public ICommand SaveColumnsCommand { get; }
    public ICommand LoadDefaultBoxesCommand { get; }
    public ICommand SaveDefaultBoxesCommand { get; }
    public ICommand OpenBoxManagerCommand { get; }
    public ICommand ConnectTCPCommand { get; }
    public ICommand SendLayoutToPrimaryCommand { get; }
    public ICommand GetLayoutFromPrimaryCommand { get; }

    public SituationBoardViewModel(SelectedSubjectStore selectedSubjectStore, AllSubjectsStore allSubjectsStore,
        ColumnsStore columnStore, BoxStore boxStore)
    {
        _columnsStore = columnStore;
        _boxStore = boxStore;
        SituationBoardPersonSelectorViewModel = new(selectedSubjectStore, allSubjectsStore);
        SituationBoardColumnListViewModel = new(columnStore, this);
        LoadLayoutCommand = new LoadLayout(columnStore);
        ViewLayouts = new RelayCommand(_ => ShowLayoutManagerWindow());
        ToggleLayoutEditCommand = new RelayCommand(_ => ToggleLayoutEdit());
        SaveColumnsCommand = new RelayCommand(_ => SaveColumns());
        LoadDefaultBoxesCommand = new RelayCommand(_ => LoadDefaultBoxes());
        SaveDefaultBoxesCommand = new RelayCommand(_ => SaveDefaultBoxes());
        OpenBoxManagerCommand = new RelayCommand(_ => ShowBoxManagerWindow());
        ConnectTCPCommand = new RelayCommand(_ => ConnectTCP());
        SendLayoutToPrimaryCommand = new RelayCommand(_ => SendLayoutToPrimary());
        GetLayoutFromPrimaryCommand = new RelayCommand(_ => GetLayoutFromPrimary());

        // Both events are static, so these handlers stay attached to HelperStore and TCPManager.
        TCPManager.TCPStatusChanged += TCPManager_TCPStatusChanged;
        HelperStore.OptionsUpdated += HelperStore_OptionsUpdated;
    }

    private void ShowLayoutManagerWindow()
    {
        if (layoutManagerWindow == null)
        {
            layoutManagerWindow = new LayoutManagerWindow(_columnsStore);
            layoutManagerWindow.Owner = Application.Current.MainWindow;
            layoutManagerWindow.Show();
            layoutManagerWindow.Closed += LayoutManagerWindow_Closed;
        }
    }

    private void LayoutManagerWindow_Closed(object? sender, EventArgs e)
    {
        layoutManagerWindow = null;
    }


    private void ShowBoxManagerWindow()
    {
        if (editBoxWindow == null)
        {
            // The box manager always opens on the first box in BoxCollection.
            editBoxWindow = new EditBoxWindow(_boxStore.BoxCollection[0], _boxStore, true);
            editBoxWindow.Owner = Application.Current.MainWindow;
            editBoxWindow.Show();
            editBoxWindow.Closed += BoxManagerWindow_Closed;
        }
    }

    private void BoxManagerWindow_Closed(object? sender, EventArgs e)
    {
        editBoxWindow = null;
    }

    private void ToggleLayoutEdit()
    {
        if (IsEditEnabled)
        {
            IsEditEnabled = false;
            return;
        }

        IsEditEnabled = true;
    }

    private void LoadDefaultBoxes()
    {
        if (TCPManager.TCPClient == null) return;
        TCPManager.TCPClient.SendMessage(new[] { "LD" });
    }

    private void SaveColumns()
    {
        if (IsEditEnabled)
        {
            // Leaving edit mode first goes through the IsEditEnabled setter, which can send the
            // layout to the server before it is saved.
            IsEditEnabled = false;
        }

        _columnsStore.SaveColumns();
        MessageBox.Show(Application.Current.MainWindow,
            "Layout Saved", "836 Situation Board",
            MessageBoxButton.OK, MessageBoxImage.Warning);
    }

    private void SaveDefaultBoxes()
    {
        if (IsEditEnabled)
        {
            IsEditEnabled = false;
        }

        // Edit mode is turned off even when there is no client and nothing is sent.
        if (TCPManager.TCPClient == null) return;
        TCPManager.TCPClient.SendMessage(new[] { "SD" });
    }

    private void ConnectTCP()
    {
        // The else branch runs both when no client exists and when BaseWindowType is "R".
        if (TCPManager.TCPClient != null && HelperStore.BaseWindowType != "R")
        {
            // A request while connected or connecting is ignored, so two connection attempts
            // cannot start at once.
            if (!TCPManager.TCPClient.TCPConnected && !TCPManager.TCPClient.TCPConnecting)
            {
                // StartTCP runs on a separate thread. Its result is handed back through the
                // dispatcher, because MessageBox and property notices must run on the UI thread.
                Thread t = new Thread(() =>
                    {
                        bool connected = TCPManager.TCPClient.StartTCP();
                        Application.Current.Dispatcher.Invoke(() =>
                            {
                                if (connected)
                                {
                                    MessageBox.Show(Application.Current.MainWindow, "Connected",
                                        "836 Situation Board",
                                        MessageBoxButton.OK, MessageBoxImage.Information);
                                    // TCPConnection is refreshed here only after success; a failed
                                    // attempt just shows the error.
                                    OnPropertyChanged(nameof(TCPConnection));
                                }
                                else
                                {
                                    MessageBox.Show(Application.Current.MainWindow, "Connection Failed",
                                        "836 Situation Board",
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                        );
                    }
                );
                t.Start();
            }
        }
        else
        {
            MessageBox.Show(Application.Current.MainWindow,
                "You can not connect to a server in review mode",
                "836 Situation Board", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void SendLayoutToPrimary()
    {
        _columnsStore.SendLayoutToServer();
    }

    private void GetLayoutFromPrimary()
    {
        if (TCPManager.TCPClient != null)
        {
            TCPManager.TCPClient.SendMessage(new[] { "GL" });
        }

        // The flag is set even when no client exists and no "GL" request was sent.
        _columnsStore.GetLayoutRequested = true;
    }

    private void TCPManager_TCPStatusChanged()
    {
        OnPropertyChanged(nameof(TCPConnection));
    }

    private void HelperStore_OptionsUpdated()
    {
        // Turning LayoutToAll on from anywhere forces this view out of edit mode, which may send
        // the layout when BaseWindowType is "C".
        if (LayoutToAll && IsEditEnabled)
        {
            IsEditEnabled = false;
        }

        OnPropertyChanged(nameof(LayoutToAll));
        OnPropertyChanged(nameof(SatelliteCanSend));
        OnPropertyChanged(nameof(SatelliteEditBoxes));
        OnPropertyChanged(nameof(CanSatEditLayout));
        OnPropertyChanged(nameof(CanSatSendLayout));
        OnPropertyChanged(nameof(CanSatEditBoxes));
    }
}
