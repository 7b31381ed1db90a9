/*
 * Declares COM-visible delegate types for events carrying display size, screen-share data,
 * monitoring data, monitoring-server start and child display grid arguments, each taking a sender
 * and its matching args type.
 */
using System.Runtime.InteropServices;
using DaldeZa.UserEventArgs;
namespace DaldeZa.Event
{
    [ComVisible(true)]
    public delegate void DisplaySizeReceivedEventHandler(object sender, DisplaySizeReceivedEventArgs e);
    [ComVisible(true)]
    public delegate void ScreenShareDataReceivedEventHandler(object sender, ScreenShareDataReceivedEventArgs e);
    [ComVisible(true)]
    public delegate void MonitoringDataReceivedEventHandler(object sender, MonitoringDataReceivedEventArgs e);
    [ComVisible(true)]
    public delegate void MonitoringServerStartedEventHandler(object sender, MonitoringServerStartedEventArgs e);
    [ComVisible(true)]
    public delegate void ChildDispGridEventHandler(object sender, ChildDispGridEventArgs e);
}
