using System;

namespace CustomControls
{
    // LonginInfo のイベント
    public delegate void CloseEventHandler(object sender, EventArgs e);
    public delegate void MinEventHandler(object sender, EventArgs e);
    public delegate void UpdateEventHandler(object sender, EventArgs e);
    public delegate void QaEventHandler(object sender, EventArgs e);
}
