/// <summary>
/// Receiver of MsgFacade messages; register it with MsgFacade.registorMediator.
/// </summary>
public interface MsgMediator
{
    void handleMsg(MsgFacade.MsgType msgId, object body, System.Action action);
}
