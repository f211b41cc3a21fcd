/// <summary>
/// Receiver of MsgFacade messages.
/// </summary>
public interface MsgMediator
{
    void handleMsg(MsgFacade.MsgType msgId, object body, System.Action action);
}
