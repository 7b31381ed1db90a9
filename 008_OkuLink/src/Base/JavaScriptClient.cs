/*
 * Exposes a bridge object through COM that forwards string events to the main window, reports zoom
 * factors, reads the launcher's screen-share flags from App.launcherPipe, and writes incoming text
 * to the log. It keeps only the browser and main window passed to its constructor.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;

namespace OkuLink.Base
{
    /// <summary>
    /// ComVisible makes the public methods below callable through COM, so their names and
    /// signatures are what COM callers bind to.
    /// </summary>
    [ComVisible(true)]
    public class JavaScriptClient
    {
        private static log4net.ILog LOGGER = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private IEWebBrowser iEWebBrowser;
        private MainWindow mainWindow;

        public JavaScriptClient(IEWebBrowser iEWebBrowser, MainWindow mainWindow)
        {
            this.iEWebBrowser = iEWebBrowser;
            this.mainWindow = mainWindow;
        }

        public void FireEvent(string param)
        {
            mainWindow.browser_CallEvent(param);
        }

        public double GetZoomRatio()
        {
            var result = OkuLink.Utility.Utility.GetZoomRatio();
            // The log line records the returned value next to a second GetZoomRatio call and the
            // browser's zoomScale.
            LOGGER.Debug(string.Format("scale={0} GetZoomRatio={1} zoomScale={2}", result, Utility.Utility.GetZoomRatio(), iEWebBrowser.zoomScale));
            return result;
        }

        public double GetScale()
        {
            // zoomScale is treated as a percentage, so 125 gives 1.25.
            var result = (double)iEWebBrowser.zoomScale / 100d;
            LOGGER.Debug(string.Format("scale={0} GetZoomRatio={1} zoomScale={2}", result, Utility.Utility.GetZoomRatio(), iEWebBrowser.zoomScale));
            return result;
        }

        public void FireEventForPrint(string param)
        {
            mainWindow.browser_CallEvent_Print(param);
        }

        public Boolean getscreenShareLock()
        {
            // When no launcher pipe exists, both flag getters return false.
            if (App.launcherPipe == null)
            {
                return false;
            }
            return App.launcherPipe.launcherLockFlgDto.screenShareLock;
        }

        public Boolean getscreenShareState()
        {
            if (App.launcherPipe == null)
            {
                return false;
            }
            return App.launcherPipe.launcherLockFlgDto.screenShareState;
        }

        //コンソールログ出力
        public void ConsoleLog(string param)
        {
            // Console text passes through GetReplaceLogText before it is logged at Debug level,
            // while ConsoleError logs its text unchanged at Error level.
            LOGGER.Debug(string.Format("javascript console.log {0}",
                OkuLink.Utility.Utility.GetReplaceLogText(param)
            ));
        }
        //コンソールエラー出力
        public void ConsoleError(string param)
        {
            LOGGER.Error(string.Format("javascript error {0}", param));
        }
    }
}
