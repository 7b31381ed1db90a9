/*
 * Simulates a user click on a WPF Button by invoking it through its UI Automation peer.
 */
using System;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace OkuLink.Utility
{
    public static class ButtonExtensions
    {
        public static void PerformClick(this Button button)
        {
            // Checked first so that no automation peer is created for a missing button.
            if (button == null)
                throw new ArgumentNullException("button");
            ((IInvokeProvider)new ButtonAutomationPeer(button)).Invoke();
        }
    }

}
