/*
 * Checks the retry decorator in two cases. An action that fails twice runs a third time and
 * succeeds, and each callback is told retry numbers 1 and 2. When every attempt fails, the last
 * attempt's exception comes out unwrapped.
 */
using System;
using System.Collections.Generic;
using EvteTo.RaldaVik.Utilities;
using Xunit;

public class RetryTests
{
    [Fact]
    public void RetryDecoratorRunsAgainUntilTheActionSucceeds()
    {
        var runs = 0;
        var errors = new List<int>();
        var retries = new List<int>();
        var decorator = DecoratorHelper.GetRetryDecorator(3, TimeSpan.Zero, e => errors.Add(e.Retry), e => retries.Add(e.Retry));

        decorator.Execute(() =>
        {
            if (++runs < 3)
            {
                throw new InvalidOperationException("not yet");
            }
        });

        Assert.Equal(3, runs);
        Assert.Equal(new[] { 1, 2 }, errors);
        Assert.Equal(new[] { 1, 2 }, retries);
    }

    [Fact]
    public void RetryGivesUpAfterTheLastAttemptWithItsError()
    {
        var runs = 0;

        var error = Assert.Throws<TimeoutException>(() =>
            DecoratorHelper.DecorateWithRetry<int>(() => { throw new TimeoutException("attempt " + ++runs); }, 2, TimeSpan.Zero));

        Assert.Equal(2, runs);
        Assert.Equal("attempt 2", error.Message);
    }
}
