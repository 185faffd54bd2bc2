// Ids of messages the host sends outside scr_puppetFeverMsgTypes; the companion app registers the same number.
public enum MessageID : short
{
	STAY_ALIVE_PING = 1045
}
