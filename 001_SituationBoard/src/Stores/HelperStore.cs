/*
 * Holds app-wide static state and events: the window type, layout options, the set of visible box
 * IDs and the single type window. Layouts passed to PrimaryLayoutUpdated refresh VisibleBoxes
 * before LayoutUpdated reaches subscribers such as ColumnsStore. RequestLayout raises
 * LayoutRequested, which a subscriber answers by sending its layout. It also fits windows to the
 * virtual screen.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SituationBoard.Models;



using SituationBoard.TCP;

namespace SituationBoard.Stores
{
    public static class HelperStore
    {
        public static event Action? OptionsUpdated;
        public static void NotifyOptionsUpdated()
        {
            OptionsUpdated?.Invoke();
        }

        private static string _windowtype = "R";
        /// <summary>
        /// Returns the stored type regardless of connection, which ColumnsStore uses for its layout
        /// decisions; WindowType instead reports "R" whenever no TCP client is connected.
        /// </summary>
        public static string BaseWindowType { get { return _windowtype; } }
        public static string WindowType
        {
            get
            {
                if (TCPManager.TCPClient != null && TCPManager.TCPClient.TCPConnected)
                {
                    return _windowtype;
                }

                return "R";
            }
            set
            {
                _windowtype = value;
            }
        }

        public static bool ApplyLayoutToAll { get; set; } = true;
        public static bool SatelliteCanSetLayout { get; set; } = false;
        public static bool SatelliteCanEditBoxes { get; set; } = false;

        public static bool PrimaryVisibilityIcons { get; set; } = true;
        public static bool TutorialModeEnabled { get; set; } = false;

        // Event that triggers when layout is updated. It will list the updated layout
        public delegate void UpdateLayout(List<Column> newlayout);
        public static event UpdateLayout LayoutUpdated;

        // Event that is triggered when the visible boxes change
        public static event Action VisibleBoxesChanged;

        // Use this in lieu of UpdateLayout; just updates currently visible boxes for each instance (FROM SERVER)
        public static List<int> VisibleBoxes { get; set; } = new List<int>();

        // Basically UpdateLayout (FROM CLIENTS TO SERVER)
        public static void PrimaryLayoutUpdated(List<Column> newlayout)
        {
            // The list is cleared and refilled in place, so code holding this list sees the new
            // IDs. For example, a visible column with boxes 2 and 5, a hidden one with 3 and a
            // visible one with 4 and no second box give 2, 5, 4.
            VisibleBoxes.Clear();

            foreach (Column vmcol in newlayout)
            {
                if (vmcol.Visible == 1)
                {
                    VisibleBoxes.Add(vmcol.Box1);
                    if (vmcol.Box2 != null)
                    {
                        VisibleBoxes.Add((int)vmcol.Box2);
                    }
                }
            }

            LayoutUpdated?.Invoke(newlayout);
        }

        // Basically UpdateVisibleBoxes
        public static void NotifyVisibleBoxesChanged()
        {
            VisibleBoxesChanged?.Invoke();
        }


        // Delegate to signal when a layout update request happens
        public static event Action LayoutRequested;
        public static void RequestLayout()
        {
            LayoutRequested?.Invoke();
        }

        /// <summary>
        /// Only shrinks: a window taller or wider than the whole virtual screen is cut to its size,
        /// and smaller windows are left alone.
        /// </summary>
        public static void SizeWindowToFit(Window window)
        {
            if (window.Height > SystemParameters.VirtualScreenHeight)
            {
                window.Height = SystemParameters.VirtualScreenHeight;
            }

            if (window.Width > SystemParameters.VirtualScreenWidth)
            {
                window.Width = SystemParameters.VirtualScreenWidth;
            }
        }

        /// <summary>
        /// Move window so that it's in view.
        /// </summary>
        /// <param name="window"></param>
        public static void MoveIntoView(Window window)
        {
            // A window is pulled back only when its centre lies past the bottom or right edge, and
            // it is then aligned to that edge. With screen height 1080, window height 400 and top
            // 900, the centre is at 1100, so top becomes 680. A negative top or left is afterwards
            // set to 0.
            if (window.Top + window.Height / 2 > SystemParameters.VirtualScreenHeight)
            {
                window.Top = SystemParameters.VirtualScreenHeight - window.Height;
            }

            if (window.Left + window.Width / 2 > SystemParameters.VirtualScreenWidth)
            {
                window.Left = SystemParameters.VirtualScreenWidth - window.Width;
            }

            if (window.Top < 0) { window.Top = 0; }
            if (window.Left < 0) { window.Left = 0; }
        }

        // The following manages the type windows

        public static Views.TypeWindow? CintTypeWindow { get; set; }
        public static bool UseCintTypeWindow { get; set; } = true;

        /// <summary>
        /// Closes any open type window first, so this method keeps at most one open; the new one is
        /// owned by the main window and hidden from the taskbar.
        /// </summary>
        public static void OpenTypeWindow(ViewModels.SituationBoardBoxViewModel situationBoardBoxViewModel)
        {
            if (CintTypeWindow != null)
            {
                CintTypeWindow.Close();
            }

            CintTypeWindow = new Views.TypeWindow(situationBoardBoxViewModel); 
            CintTypeWindow.ShowInTaskbar = false;
            CintTypeWindow.Owner = Application.Current.MainWindow;
            CintTypeWindow.Show();
        }
    }
}
