// Stands in for the MatriX XMPP library (namespace Matrix): the event arguments the game's chat
// (DorsaLor/Network/Chat/Chat.cs) handles.
using System;

namespace Matrix
{
    public class EventArgs : System.EventArgs
    {
    }

    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }

    public class TextEventArgs : EventArgs
    {
        public TextEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }
}
