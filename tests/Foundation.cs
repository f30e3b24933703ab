/*
 * Unit tests for small utility code: a bit stream written and then read back, conversion between
 * dates and Unix seconds, rough time-span text, splitting console arguments that contain quotes,
 * and a history buffer indexed by tick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SerialisationTests
{
    [Fact]
    public void HurtBitStreamRoundTrip()
    {
        var write = new HurtBitStream();
        write.WriteInt32(-123456);
        write.WriteSingle(2.5f);
        write.WriteString("Kanga");
        // The reader is built from the writer's bytes, so values must be read in the order they
        // were written.
        var read = new HurtBitStream(write.GetBytes());
        Assert.Equal(-123456, read.ReadInt32());
        Assert.Equal(2.5f, read.ReadSingle());
        Assert.Equal("Kanga", read.ReadString());
    }

    [Fact]
    public void DateTimeXConvertsUnixSeconds()
    {
        var when = new DateTime(2020, 5, 17, 10, 30, 0, DateTimeKind.Utc);
        Assert.Equal(1589711400, when.ToUtcInt());
        Assert.Equal(when, DateTimeX.FromUTCInt(1589711400));
        // These two asserts show that 150 minutes (2.5 hours) becomes 3h with true and 2h with
        // false.
        Assert.Equal("3h", TimeSpan.FromMinutes(150).ToApproximateString(true));
        Assert.Equal("2h", TimeSpan.FromMinutes(150).ToApproximateString(false));
    }

    [Fact]
    public void SplitArgsKeepsQuotedArgumentsWhole()
    {
        // Repeated spaces give no empty argument.
        Assert.Equal(new[] { "kick", "7656", "bad" }, ConsoleUtilities.SplitArgs("kick  7656 bad"));
        Assert.Equal(new[] { "servername", "My Server", "x" }, ConsoleUtilities.SplitArgs("servername \"My Server\" x"));
        Assert.Equal(new[] { "kick", "7656", "bad guy" }, ConsoleUtilities.SplitArgs("kick 7656 \"bad guy\""));
    }

    [Fact]
    public void HistoryBufferKeepsTheLastTicks()
    {
        var buffer = new HistoryBufferSeq<List<int>>();
        buffer.GetForSave(250).Data.Add(7);
        Assert.Equal(new List<int> { 7 }, buffer.GetTime(250));
        // A later tick with nothing saved gives null, while tick 10, far behind tick 250, throws.
        Assert.Null(buffer.GetTime(251));
        Assert.Throws<Exception>(() => buffer.GetTime(10));
    }
}
