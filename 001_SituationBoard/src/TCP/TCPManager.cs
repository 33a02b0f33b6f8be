/*
 * Holds the shared TCP client, which starts as null, the default server endpoint of loopback port
 * 4836, and a status-changed event.
 */
using System;

namespace SituationBoard.TCP
{
    public static class TCPManager
    {
        public static TCPclient TCPClient;

        public static event Action? TCPStatusChanged;
        public static void UpdateTCPStatus()
        {
            TCPStatusChanged?.Invoke();
        }

        public static System.Net.IPEndPoint ServerIP = new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 4836);
    }
}
