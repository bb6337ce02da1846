/// <summary>
/// Record of one event: a numeric id, an event string, a timer defaulting to 0.0 and an optional
/// message.
/// </summary>
public class Event_
{

    public string evt;
    public int id;
    public double timer;
    public string msg;

    public Event_(int id, string evt, double timer = 0.0, string msg = null)
    {
        this.evt = evt;
        this.id = id;
        this.timer = timer;
        this.msg = msg;
    }
}
