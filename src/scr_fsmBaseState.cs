public class scr_fsmBaseState
{
    private int stateID;

    public scr_fsmBaseState(int stateID)
    {
        this.stateID = stateID;
    }

    public int GetID()
    {
        return stateID;
    }

    public virtual void Enter()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void Exit()
    {
    }

    /// <summary>
    /// The id of the state to go to; a state answers its own id to stay.
    /// </summary>
    public virtual int CheckTransitions()
    {
        return stateID;
    }
}
