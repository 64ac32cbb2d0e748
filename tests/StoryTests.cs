using System;
using System.Linq;
using StoryHost;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace StoryTests
{
    public class StoryTests : EngineTest
    {
        readonly ITestOutputHelper output;
        public StoryTests(ITestOutputHelper output) { this.output = output; }

        void Dump(Host host, string tag)
        {
            var voice = host.Scene.single.voice.audioSource;
            output.WriteLine($"{tag} t={Time.time:0.00} play={Player.BaseNodePlayer.PlayTime:0.00} timer={host.Scene.timer.text} slider={host.Scene.slider.value:0.00} voice={voice.clip?.name}:{voice.isPlaying}:{voice.time:0.00} paused={Settings.isPaused} scene={UnityEngine.SceneManagement.SceneManager.GetActiveScene().name} node={Player.PlayerManager.instance?.readingProgress.nodeId}");
            foreach (var r in host.Rows()) output.WriteLine("   " + r);
        }

        [Fact]
        public void Probe2()
        {
            Host host = StartStory();
            EngineHost.RunUntil(() => host.Scene.cloud.activeSelf, 10);
            Dump(host, "cloud");
            EngineHost.Tap(host.Row(2).transform.Find("Events").gameObject);
            EngineHost.Run(0.1f);
            Dump(host, "tapped");
            for (int i = 0; i < 8; i++) { EngineHost.Run(0.5f); Dump(host, "ch1"); }
            output.WriteLine(string.Join(",", Player.PlayerManager.instance.readingProgress.inventory.Select(x => x.item.itemName + x.howMany)));
            MenuSystem.MenuManager.Back();
            EngineHost.Run(0.1f);
            Dump(host, "back");
            output.WriteLine(System.IO.File.ReadAllText(System.IO.Path.Combine(saves, "Save.json")));
            host = StartStory(null, false);
            Dump(host, "resumed");
            for (int i = 0; i < 8; i++) { EngineHost.Run(0.5f); Dump(host, "res"); }
            output.WriteLine(string.Join(",", Player.PlayerManager.instance.readingProgress.inventory.Select(x => x.item.itemName + x.howMany)));
            EngineHost.Tap(host.Row(2).transform.Find("Events").gameObject);
            EngineHost.Run(0.1f);
            Dump(host, "endtap");
            output.WriteLine(string.Join(",", System.IO.Directory.GetFiles(saves)));
            foreach (var e in EngineHost.Exceptions) output.WriteLine(e.ToString());
        }

        [Fact(Skip="x")]
        public void Probe()
        {
            Host host = StartStory();
            var voice = host.Scene.single.voice.audioSource;
            for (int i = 0; i < 30; i++)
            {
                EngineHost.Run(0.25f);
                output.WriteLine($"t={Time.time:0.00} play={Player.BaseNodePlayer.PlayTime:0.00} timer={host.Scene.timer.text} slider={host.Scene.slider.value:0.00} voice={voice.clip?.name}:{voice.isPlaying}:{voice.time:0.00} cloud={host.Scene.cloud.activeSelf} scene={UnityEngine.SceneManagement.SceneManager.GetActiveScene().name}");
                foreach (var r in host.Rows()) output.WriteLine("   " + r);
            }
            foreach (var e in EngineHost.Exceptions) output.WriteLine(e.ToString());
        }
    }
}
