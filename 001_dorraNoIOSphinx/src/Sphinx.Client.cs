using SphinxOPCClientXControl1;

namespace dorraNo.IO.Sphinx
{
    public partial class Sphinx
    {
        /// <summary>
        /// Creates the client and the sink that receives its events, and hands those events on.
        /// </summary>
        public Sphinx()
        {
            Client = new SphinxOPCClientX();
            ClientSink = new SphinxOPCClientXSink();
            ClientSink.AttachTo(Client);

            ClientSink.OnCardEvents += ReceivedCardEvents;
            ClientSink.OnHardwareEvents += ReceivedHardwareEvents;
            ClientSink.OnAPBEvents += ReceivedABPEvents;
            ClientSink.OnControllerDotStateChanged += ClientSink_OnControllerDotStateChanged;
        }
    }
}
