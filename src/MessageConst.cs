/// <summary>
/// Holds each input message name as a compile-time constant string, so senders and listeners share
/// one value; raycast clicks get a name distinct from plain clicks.
/// </summary>
public class MessageConst
{
	public const string EVENT_CLICK = "Event_Click";
	public const string EVENT_DOUBLE_CLICK = "Event_DoubleClick";
	public const string EVENT_LONG_CLICK = "Event_LongClick";
	public const string EVENT_LONG_CLICK_HOLD = "Event_LongClickHold";
	public const string EVENT_DRAG = "Event_Drag";
	public const string EVENT_SCALE = "Event_Scale";
	public const string EVENT_ROTATE = "Event_Rotate";
    public const string RAYCAST_EVENT_CLICK = "Raycast_Event_Click";
}
