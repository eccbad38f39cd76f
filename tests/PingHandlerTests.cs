using UnityEngine;
using Xunit;

public class PingHandlerTests
{
    [Fact]
    public void PingIsMeasuredOnTheFrameClockAndUnknownIdsAreRefused()
    {
        EngineHost.Reset();
        // Two 0.05 s frames make 100 ms. An id is answered only once.
        PingHandler.AddPingMessage(7);
        EngineHost.RunFrame(0.05f);
        EngineHost.RunFrame(0.05f);
        Assert.InRange(PingHandler.PingMessageRecieved(7), 99, 100);
        Assert.Equal(-1, PingHandler.PingMessageRecieved(7));
    }
}
