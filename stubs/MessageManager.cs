// Stand-in for the host tool's message callback: only the members that the library calls.

namespace torneTec.FlexRayMM.MessageManager.Interfaces
{
    public delegate void SendMessage(MessageIDList id, MessagePriority priority, object sender, string[] parameters);

    public enum MessageIDList
    {
        IDMSG_GENERALERROR,
        IDMSG_DELETEDFILE,
        EFAILED_GENERATE_CODE_IO_EXCEPTION,
    }

    public enum MessagePriority
    {
        Information,
        Normal,
        Error,
    }
}
