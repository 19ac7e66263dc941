// Stand-in for enova365 (Soneta), which cannot be had here: the message box an action returns.
using System;

namespace Soneta.Business.UI
{
    public enum MessageBoxInformationType { Information, Warning, Error }

    public class MessageBoxInformation
    {
        public MessageBoxInformation(string caption) { Caption = caption; }
        public MessageBoxInformation(string caption, string text) { Caption = caption; Text = text; }
        public string Caption { get; set; }
        public string Text { get; set; }
        public MessageBoxInformationType Type { get; set; }
        public Func<object> YesHandler { get; set; }
        public Func<object> NoHandler { get; set; }
    }
}
