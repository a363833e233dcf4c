// Replacement of Firebase Cloud Messaging: the game subscribes to TokenReceived and
// MessageReceived; the host delivers a token or push messages. Own code.
using System;
using System.Collections.Generic;

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        // Host side: raise TokenReceived with this token.
        public static void DeliverToken(string token)
        {
            if (TokenReceived != null)
            {
                TokenReceived(null, new TokenReceivedEventArgs(token));
            }
        }

        // Host side: raise MessageReceived with a message carrying this data.
        public static void Deliver(IDictionary<string, string> data)
        {
            if (MessageReceived != null)
            {
                MessageReceived(null, new MessageReceivedEventArgs(new FirebaseMessage(data)));
            }
        }

        // Host side: drop every subscriber (between tests).
        public static void Reset()
        {
            TokenReceived = null;
            MessageReceived = null;
        }
    }

    public class FirebaseMessage
    {
        public IDictionary<string, string> Data { get; private set; }

        public FirebaseMessage(IDictionary<string, string> data)
        {
            Data = data;
        }
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; private set; }

        public TokenReceivedEventArgs(string token)
        {
            Token = token;
        }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; private set; }

        public MessageReceivedEventArgs(FirebaseMessage message)
        {
            Message = message;
        }
    }
}
