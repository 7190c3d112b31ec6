using System.Collections.Generic;
using telrara.Buses;
using Xunit;

namespace tests
{
    public class BusTests
    {
        [Fact]
        public void ParameterBusKeepsValue()
        {
            ParameterBus.setParameter("x", 5);
            Assert.Equal(5, ParameterBus.getParameter<int>("x", 0));
        }
    }
}
