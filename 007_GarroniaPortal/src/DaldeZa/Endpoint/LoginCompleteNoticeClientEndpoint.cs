/*
 * Sends one login-completed notice to a server and then disconnects: the constructor connects at
 * once, onOpen sends the message as JSON, and a timer closes the connection 5000 ms later, which
 * fires onClose and releases the socket.
 */
using DaldeZa.Message;
using DaldeZa.Endpoint.Base;
using System;
using WebSocket4Net;
using System.Timers;

namespace DaldeZa.Endpoint
{
    public class LoginCompleteNoticeClientEndpoint : ClientEndpoint
    {
        LoginCompletedMessage loginCompletedMessage;
        public LoginCompleteNoticeClientEndpoint(string ipAddress, int port, LoginCompletedMessage loginCompletedMessage) : base(ipAddress, port)
        {
            this.loginCompletedMessage = loginCompletedMessage;
            connect();
        }

        protected override void onOpen(object sender, EventArgs e)
        {
            base.onOpen(sender, e);
            send(this.loginCompletedMessage.toJson());
            //5秒後に接続を閉じる
            Timer timer = new Timer();
            timer.Interval = 5000;
            timer.Elapsed += new ElapsedEventHandler(delegate (object s, ElapsedEventArgs ea)
            {
                System.Timers.Timer t = (System.Timers.Timer)s;
                // Stopped first so the close happens once instead of every 5 seconds.
                t.Stop();
                close();
            });
            timer.Start();
        }
    }
}
