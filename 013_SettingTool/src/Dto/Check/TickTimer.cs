using System.Threading;

namespace SettingTool.Dto.Check
{
    /// <summary>
    /// 定期ロジック(一定間隔でコールバックをスレッドプールから呼び出す)
    /// </summary>
    public class TickTimer
    {
        private readonly TimerCallback callback;

        private readonly int period;

        private Timer timer;

        /// <param name="callback">呼び出す処理</param>
        /// <param name="period">間隔(ミリ秒)</param>
        public TickTimer(TimerCallback callback, int period)
        {
            this.callback = callback;
            this.period = period;
        }

        /// <summary>
        /// 開始(最初の呼び出しは1間隔後)
        /// </summary>
        public void Start(object state)
        {
            Stop();
            timer = new Timer(callback, state, period, period);
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }
    }
}
