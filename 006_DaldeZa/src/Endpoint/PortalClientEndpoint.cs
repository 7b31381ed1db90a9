using DaldeZa.Common.Util;
using DaldeZa.Endpoint.Base;
using System;

namespace DaldeZa.Endpoint
{
    /// <summary>
    /// ポータル（GarroniaPortal）のWSサーバーへの接続：接続したらlauncher-startedを送る（start-web-portalもこの接続で送る）
    /// </summary>
    public class PortalClientEndpoint : ClientEndpoint
    {
        private string launcherStartedMessage;

        public PortalClientEndpoint(string ipAddress, int port, string launcherStartedMessage) : base(ipAddress, port)
        {
            this.launcherStartedMessage = launcherStartedMessage;
            connect();
        }

        protected override void onOpen(object sender, EventArgs e)
        {
            base.onOpen(sender, e);
            send(this.launcherStartedMessage);
        }

        /// <summary>
        /// メッセージを送る（ポータルとの接続が切れている場合は送らずにログに残す）
        /// </summary>
        public override void send(string message)
        {
            if (isOpen())
            {
                base.send(message);
            }
            else
            {
                LogUtil.getLogger().Warn("ポータルに接続していないため送信できません。" + message);
            }
        }
    }
}
