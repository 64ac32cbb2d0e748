using StoryHost;
using UnityEngine;
using Xunit;

namespace StoryTests
{
    public class SmokeTest : EngineTest
    {
        [Fact]
        public void StoryStarts()
        {
            Host host = StartStory();
            EngineHost.Run(1f);
            Assert.Contains(host.Rows(), r => r.StartsWith("0 Normal"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
