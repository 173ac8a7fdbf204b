// Stand-in for the event interface of the access-control system's client component, and a
// delegate for each of its events.
using System.Runtime.InteropServices;

namespace SphinxOPCClientXControl1
{
    [ComVisible(true), Guid("3F2C8A5E-91D4-4B7C-A6E0-5D18C2F4B903"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISphinxOPCClientXEvents
    {
        void OnAPBEvents(object Data, int EventCount);
        void OnCardATGChanged(int lineid, int dpuid);
        void OnCardATTChanged();
        void OnCardEvents(object Data, int EventCount);
        void OnCardGroupsChanged();
        void OnCardPINChanged();
        void OnConnected();
        void OnControllerConnectStateChanged();
        void OnControllerCountChanged();
        void OnControllerDotStateChanged();
        void OnDisconnected();
        void OnDoorATGChanged(int lineid, int dpuid);
        void OnDoorCFGChanged(int lineid, int dpuid);
        void OnDoorSTGChanged(int lineid, int dpuid);
        void OnDotLinkChanged(int lineid, int dpuid);
        void OnEventDriverChanged(int lineid, int dpuid);
        void OnEventsSaveFlagChanged();
        void OnFloorLevelChanged(int lineid, int dpuid);
        void OnHardwareEvents(object Data, int EventCount);
        void OnSpecialDatesChanged();
        void OnSummerWinterTimesChanged();
        void OnSuperPINChanged();
        void OnTempCardATGChanged(int lineid, int dpuid);
        void OnTempCardATTChanged();
        void OnTempCardPINChanged();
        void OnTempCardsChanged();
        void OnTempCardTimeChanged();
        void OnTempDatesChanged();
        void OnTempFloorLevelChanged(int lineid, int dpuid);
        void OnWiegandFormatChanged();
    }

    public delegate void ISphinxOPCClientXEvents_OnAPBEventsEventHandler(object Data, int EventCount);
    public delegate void ISphinxOPCClientXEvents_OnCardATGChangedEventHandler(int lineid, int dpuid);
    public delegate void ISphinxOPCClientXEvents_OnCardATTChangedEventHandler();
    public delegate void ISphinxOPCClientXEvents_OnCardEventsEventHandler(object Data, int EventCount);
    public delegate void ISphinxOPCClientXEvents_OnCardGroupsChangedEventHandler();
    public delegate void ISphinxOPCClientXEvents_OnCardPINChangedEventHandler();
    public delegate void ISphinxOPCClientXEvents_OnConnectedEventHandler();
    public delegate void ISphinxOPCClientXEvents_OnControllerConnectStateChangedEventHandler();
    public delegate void ISphinxOPCClientXEvents_OnControllerCountChangedEventHandler();
    public delegate void ISphinxOPCClientXEvents_OnControllerDotStateChangedEventHandler();
    public delegate void ISphinxOPCClientXEvents_OnDisconnectedEventHandler();
    public delegate void ISphinxOPCClientXEvents_OnDoorATGChangedEventHandler(int lineid, int dpuid);
    public delegate void ISphinxOPCClientXEvents_OnDoorCFGChangedEventHandler(int lineid, int dpuid);
    public delegate void ISphinxOPCClientXEvents_OnDoorSTGChangedEventHandler(int lineid, int dpuid);
    public delegate void ISphinxOPCClientXEvents_OnDotLinkChangedEventHandler(int lineid, int dpuid);
    public delegate void ISphinxOPCClientXEvents_OnEventDriverChangedEventHandler(int lineid, int dpuid);
    public delegate void ISphinxOPCClientXEvents_OnEventsSaveFlagChangedEventHandler();
    public delegate void ISphinxOPCClientXEvents_OnFloorLevelChangedEventHandler(int lineid, int dpuid);
    public delegate void ISphinxOPCClientXEvents_OnHardwareEventsEventHandler(object Data, int EventCount);
    public delegate void ISphinxOPCClientXEvents_OnSpecialDatesChangedEventHandler();
    public delegate void ISphinxOPCClientXEvents_OnSummerWinterTimesChangedEventHandler();
    public delegate void ISphinxOPCClientXEvents_OnSuperPINChangedEventHandler();
    public delegate void ISphinxOPCClientXEvents_OnTempCardATGChangedEventHandler(int lineid, int dpuid);
    public delegate void ISphinxOPCClientXEvents_OnTempCardATTChangedEventHandler();
    public delegate void ISphinxOPCClientXEvents_OnTempCardPINChangedEventHandler();
    public delegate void ISphinxOPCClientXEvents_OnTempCardsChangedEventHandler();
    public delegate void ISphinxOPCClientXEvents_OnTempCardTimeChangedEventHandler();
    public delegate void ISphinxOPCClientXEvents_OnTempDatesChangedEventHandler();
    public delegate void ISphinxOPCClientXEvents_OnTempFloorLevelChangedEventHandler(int lineid, int dpuid);
    public delegate void ISphinxOPCClientXEvents_OnWiegandFormatChangedEventHandler();
}
