// Stand-in for Windows UI Automation (UIAutomationClient), which Mono does not have. It holds only
// what SBComServer.OpenSBWindow calls. There is no window system to focus here, so it focuses nothing.
namespace System.Windows.Automation
{
    public sealed class AutomationElement
    {
        public static AutomationElement FromHandle(IntPtr hwnd)
        {
            return new AutomationElement();
        }

        public void SetFocus()
        {
        }
    }
}
