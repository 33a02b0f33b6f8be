/*
 * Pairs a message text with the client socket it belongs to.
 */
using System.Net.Sockets;

namespace SBComServer {
    internal class Message {
        public string MessageContents { get; set; }

        public Socket Client { get; set; }

        public Message(string messageContents, Socket client) {
            Client = client;
            MessageContents = messageContents;
        }
    }
}
