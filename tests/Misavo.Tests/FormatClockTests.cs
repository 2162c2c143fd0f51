using uniffi.misavo;
using Xunit;

namespace Misavo.Tests;

public class FormatClockTests
{
    // The first call loads the library: contract version, every checksum, the LogSink vtable.
    [Fact]
    public void FormatsHoursMinutesAndSecondsThroughTheCore()
    {
        Assert.Equal("1:02:05", MisavoMethods.FormatClock(3725));
    }
}
