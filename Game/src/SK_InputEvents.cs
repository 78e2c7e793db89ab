/// <summary>
/// The gestures SensorController reports through OnEvent, by the codes it sends (1 is a tap).
/// </summary>
public enum SK_InputEvents
{
	SHAKE = 3,
	SWIPE = 4,
	TWOFINGER = 5
}
