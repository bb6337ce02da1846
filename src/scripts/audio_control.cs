using System.Collections.Generic;

// a set of interchangeable clips for one call-out
public class audio_control
{
    public List<string> clips;
    public bool random;

    public audio_control(List<string> clips, bool random)
    {
        this.clips = clips;
        this.random = random;
    }
}
