/*
 * Event arguments that pass a deserialized StartWebPortalMessage or LauncherStartedMessage from
 * PortalServerEndpoint.onMessage to the subscribers of its two events.
 */
using DaldeZa.Message;
using System;

namespace DaldeZa.UserEventArgs
{
    public class StartWebPortalReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the message as deserialized; subscribers read selectedClassId from it.
        /// </summary>
        public StartWebPortalMessage portalStarAppMessage;

        public StartWebPortalReceivedEventArgs(StartWebPortalMessage portalStarAppMessage)
        {
            this.portalStarAppMessage = portalStarAppMessage;
        }
    }

    public class LauncherStartedEventArgs : EventArgs
    {
        public LauncherStartedMessage launcherStartedMessage;

        public LauncherStartedEventArgs(LauncherStartedMessage launcherStartedMessage)
        {
            this.launcherStartedMessage = launcherStartedMessage;
        }
    }
}
