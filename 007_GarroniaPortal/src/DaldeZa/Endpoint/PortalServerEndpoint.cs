/*
 * Turns raw text frames from clients into typed events. onMessage tests the text against each
 * message kind, deserializes it with Newtonsoft.Json and raises onLauncherStarted or
 * onStartWebPortalReceived with the sending session as sender; text matching neither kind is
 * dropped without a reply.
 */
using DaldeZa.Main.Frame;
using DaldeZa.Endpoint.Base;
using DaldeZa.Event;
using DaldeZa.UserEventArgs;
using DaldeZa.Message;
using GarroniaPortal.Common.Util;
using SuperWebSocket;
using WebSocket4Net;
using System.Runtime.CompilerServices;

namespace DaldeZa.Endpoint
{
    public class PortalServerEndpoint : ServerEndpoint
    {
        /// <summary>
        /// Both events start with an empty delegate, so raising them with no subscriber does not
        /// hit a null delegate.
        /// </summary>
        public event LauncherStartedEventHandler onLauncherStarted = delegate (object e, LauncherStartedEventArgs s) { };
        public event StartWebPortalReceivedEventHandler onStartWebPortalReceived = delegate (object e, StartWebPortalReceivedEventArgs s) { };

        public PortalServerEndpoint() : base()
        {
        }

        /// <summary>
        /// クライアントからコネクションリクエストを受けた際のサーバ側の処理
        /// </summary>
        public override void onOpen(SuperWebSocket.WebSocketSession session)
        {
            base.onOpen(session);
        }

        /// <summary>
        /// クライアントからのメッセージを受けた際のサーバ側の処理
        /// </summary>
        public override void onMessage(WebSocketSession session, string message)
        {
            if (CheckUtil.isEmpty(message)){
                return;
            }
            // Kinds are tested in this order by substring, so text containing both
            // "launcher-started" and "start-web-portal" is handled as launcher-started.
            if (LauncherStartedMessage.equalKind(message))
            {
                LauncherStartedMessage launcherStarted = Newtonsoft.Json.JsonConvert.DeserializeObject<LauncherStartedMessage>(message);
                this.onLauncherStarted(session, new LauncherStartedEventArgs(launcherStarted));
            }
            else if (StartWebPortalMessage.equalKind(message))
            {
                StartWebPortalMessage portalStarAppMessage = Newtonsoft.Json.JsonConvert.DeserializeObject<StartWebPortalMessage>(message);
                this.onStartWebPortalReceived(session, new StartWebPortalReceivedEventArgs(portalStarAppMessage));
            }
        }
    }
}
