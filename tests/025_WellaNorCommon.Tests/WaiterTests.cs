/*
 * Checks AsyncWait: it polls until the condition turns false, and EndWait throws TimeoutException
 * if the condition still holds when time runs out.
 */
using System;
using WellaNor.Common.Waiters;
using Xunit;

namespace WellaNor.Common.Tests
{
    public class WaiterTests
    {
        [Fact]
        public void WaitPollsUntilConditionClearsAndTimesOutWhileItHolds()
        {
            var wait = new AsyncWait<int[]>();
            var polls = new int[1];

            // The predicate returns true on polls 1 and 2 and false on poll 3, so the wait clears
            // after exactly three polls.
            var cleared = wait.BeginWait(TimeSpan.FromMilliseconds(10), TimeSpan.FromSeconds(20), state => ++state[0] < 3, null, polls);
            Assert.True(cleared.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(20)));
            wait.EndWait(cleared);
            Assert.Equal(3, polls[0]);

            // The condition always holds, so the 100 ms timeout ends the wait long before the
            // 20-second limit.
            var held = wait.BeginWait(TimeSpan.FromMilliseconds(10), TimeSpan.FromMilliseconds(100), state => true, null, polls);
            Assert.True(held.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(20)));
            Assert.Throws<TimeoutException>(() => wait.EndWait(held));
        }
    }
}
