using SettingTool.Dto.Check;
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace SettingTool.Tests
{
    /// <summary>
    /// 時刻画面の1秒ごとの更新(TimePage.Tick)
    /// </summary>
    public class TickTimerTests
    {
        [Fact]
        public void TicksAfterEachPeriodUntilStopped()
        {
            int count = 0;
            var first = new ManualResetEventSlim();
            var watch = Stopwatch.StartNew();
            long firstTickMs = 0;
            var timer = new TickTimer(state =>
            {
                if (Interlocked.Increment(ref count) == 1)
                {
                    firstTickMs = watch.ElapsedMilliseconds;
                    first.Set();
                }
            }, 200);

            timer.Start(null);
            Assert.True(first.Wait(5000));
            Assert.True(firstTickMs >= 150, "first tick came after " + firstTickMs + " ms");
            SpinWait.SpinUntil(() => Volatile.Read(ref count) >= 2, 5000);

            timer.Stop();
            int stopped = Volatile.Read(ref count);
            Thread.Sleep(600);
            Assert.InRange(Volatile.Read(ref count), stopped, stopped + 1);
        }
    }
}
