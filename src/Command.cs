/*
 * Base for outgoing requests: subclasses set id and ts, serialize through ToJSON and may override
 * the empty CommandSent.
 */
using SimpleJSON;

public abstract class Command
{
	protected string id;
	protected int ts;

    public abstract JSONClass ToJSON();

    protected Command()
    {
        
    }

    public virtual void CommandSent()
    {
        
    }
}
