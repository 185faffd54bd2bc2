// The states of a controller's state machine; the value is the state's id.
public enum ControllerStates
{
	PUPPETS,
	PICKING_WORD,
	HOLDINGCARD
}
