using System;
using System.IO;
using System.Linq;
using Xunit;

public class Scratch
{
    static pinballController Game => Machine.Game;
    [Fact]
    public void Char()
    {
        StoryModeTests2.Begin();
        Machine.Set("left_front_scoop", 1, 0.02); StoryModeTests2.Play(1.5);
        Machine.Tap("rightFlipper"); StoryModeTests2.Play(0.6);
        Machine.Tap("actionButton"); 
        var sb = new System.Text.StringBuilder();
        for (int i = 0; i < 30; i++) { StoryModeTests2.Play(0.2); sb.AppendLine(i + ": " + string.Join(",", Game._modes.Skip(20).Select(m => m.Name)) + " | " + string.Join(",", delaySystem.delays.Select(d => d.Name + ":" + d.timeInTicks))); }
        File.WriteAllText("/tmp/m2/char.txt", sb.ToString() + Machine.Screen());
    }
}
