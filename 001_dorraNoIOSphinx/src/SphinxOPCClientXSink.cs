/*
 * Receives the Sphinx OPC client's COM events and re-raises them as ordinary .NET events. AttachTo
 * finds the client's connection point for the ISphinxOPCClientXEvents interface and registers this
 * object with it; from then on the client calls the explicit interface methods below. Each of
 * those methods passes its arguments unchanged to the matching private event, if that event has
 * subscribers. The public events only add and remove handlers on the private events, holding a
 * lock on the sink instance while they do. Nothing is buffered: a callback that arrives while an
 * event has no subscribers is lost, so handlers belong on the sink before the client starts
 * firing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

using SphinxOPCClientXControl1;


namespace dorraNo.IO.Sphinx
{
	/// <summary>
	/// Internal to the assembly. The COM callbacks are implemented explicitly, so code holding the
	/// class type sees only the public events, not the methods the client calls.
	/// </summary>
	class SphinxOPCClientXSink : ISphinxOPCClientXEvents
	{
		/// <summary>
		/// The client must be a COM object that implements IConnectionPointContainer, or the cast
		/// throws InvalidCastException. Each call registers the sink once more, so two calls on the
		/// same client make every callback, and every handler, run twice.
		/// </summary>
		internal void AttachTo(SphinxOPCClientX client)
		{
			// The cast asks the COM object for its IConnectionPointContainer interface; it does
			// not create anything new.
			IConnectionPointContainer cpc = (IConnectionPointContainer)client;
			IConnectionPoint cp;
			// The Guid attribute on the imported interface gives the IID, so the lookup asks for
			// exactly the outgoing interface that this class implements.
			Guid IID_ISphinxOPCClientXEvents = typeof(ISphinxOPCClientXEvents).GUID;
			// The ComTypes declaration returns void, so a failing HRESULT, such as a client
			// without this connection point, becomes a COMException here and cp is never used
			// unset.
			cpc.FindConnectionPoint(ref IID_ISphinxOPCClientXEvents, out cp);
			int dwCookie;
			// After Advise the client holds a reference to this sink and calls the explicit
			// interface methods on it; the sink must implement every method of
			// ISphinxOPCClientXEvents for the registration to work.
			cp.Advise(this, out dwCookie);
		}
			
		/// <summary>
		/// Holds the subscribers. It is null until the first add and becomes null again when the
		/// last handler is removed, which is why each raise checks it first.
		/// </summary>
		event ISphinxOPCClientXEvents_OnAPBEventsEventHandler _OnAPBEvents;
		/// <summary>
		/// The event data object and its count come straight from the client and go straight to the
		/// handlers. Any reading or unpacking of the data is left to the handlers.
		/// </summary>
		void ISphinxOPCClientXEvents.OnAPBEvents(object Data, int EventCount)
		{
			// Calling a null delegate would throw NullReferenceException. Inside a COM callback
			// that exception would go back to the client as a failure HRESULT instead of reaching
			// .NET code.
			if(_OnAPBEvents != null)
				_OnAPBEvents(Data, EventCount);
		}
		/// <summary>
		/// Public wrapper over the private event. Callers subscribe here, and the accessors hold
		/// the instance lock while they change the handler list.
		/// </summary>
		public event ISphinxOPCClientXEvents_OnAPBEventsEventHandler OnAPBEvents
		{
		  // Synchronized on an instance accessor locks on this sink object. Every public event
		  // here shares that one lock, so adds and removes on different events also wait for each
		  // other.
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnAPBEvents += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnAPBEvents -= value; }
		}
		/// <summary>
		/// The lineid and dpuid pair is the same one that Dots passes to GetControllerDots to
		/// address a single controller. A handler can use it to refresh only the controller that
		/// changed.
		/// </summary>
		event ISphinxOPCClientXEvents_OnCardATGChangedEventHandler _OnCardATGChanged;
		void ISphinxOPCClientXEvents.OnCardATGChanged(int lineid, int dpuid)
		{
			if(_OnCardATGChanged != null)
				_OnCardATGChanged(lineid, dpuid);
		}
		public event ISphinxOPCClientXEvents_OnCardATGChangedEventHandler OnCardATGChanged
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnCardATGChanged += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnCardATGChanged -= value; }
		}
		/// <summary>
		/// This callback has no arguments, so a handler cannot tell which controller is affected
		/// and has to treat the change as global.
		/// </summary>
		event ISphinxOPCClientXEvents_OnCardATTChangedEventHandler _OnCardATTChanged;
		void ISphinxOPCClientXEvents.OnCardATTChanged()
		{
			if(_OnCardATTChanged != null)
				_OnCardATTChanged();
		}
		public event ISphinxOPCClientXEvents_OnCardATTChangedEventHandler OnCardATTChanged
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnCardATTChanged += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnCardATTChanged -= value; }
		}
		/// <summary>
		/// Same shape as OnAPBEvents: an opaque data object plus a count, forwarded without being
		/// checked.
		/// </summary>
		event ISphinxOPCClientXEvents_OnCardEventsEventHandler _OnCardEvents;
		void ISphinxOPCClientXEvents.OnCardEvents(object Data, int EventCount)
		{
			if(_OnCardEvents != null)
				_OnCardEvents(Data, EventCount);
		}
		public event ISphinxOPCClientXEvents_OnCardEventsEventHandler OnCardEvents
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnCardEvents += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnCardEvents -= value; }
		}
		/// <summary>
		/// Has no arguments, like the other group-level and PIN-level notifications below.
		/// </summary>
		event ISphinxOPCClientXEvents_OnCardGroupsChangedEventHandler _OnCardGroupsChanged;
		void ISphinxOPCClientXEvents.OnCardGroupsChanged()
		{
			if(_OnCardGroupsChanged != null)
				_OnCardGroupsChanged();
		}
		public event ISphinxOPCClientXEvents_OnCardGroupsChangedEventHandler OnCardGroupsChanged
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnCardGroupsChanged += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnCardGroupsChanged -= value; }
		}
		event ISphinxOPCClientXEvents_OnCardPINChangedEventHandler _OnCardPINChanged;
		void ISphinxOPCClientXEvents.OnCardPINChanged()
		{
			if(_OnCardPINChanged != null)
				_OnCardPINChanged();
		}
		public event ISphinxOPCClientXEvents_OnCardPINChangedEventHandler OnCardPINChanged
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnCardPINChanged += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnCardPINChanged -= value; }
		}
		/// <summary>
		/// Has no arguments. The client raises it on its own schedule, and handlers run on whatever
		/// thread the client uses for the callback.
		/// </summary>
		event ISphinxOPCClientXEvents_OnConnectedEventHandler _OnConnected;
		void ISphinxOPCClientXEvents.OnConnected()
		{
			if(_OnConnected != null)
				_OnConnected();
		}
		public event ISphinxOPCClientXEvents_OnConnectedEventHandler OnConnected
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnConnected += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnConnected -= value; }
		}
		/// <summary>
		/// Has no arguments, so the callback does not say which controller's connection state
		/// changed.
		/// </summary>
		event ISphinxOPCClientXEvents_OnControllerConnectStateChangedEventHandler _OnControllerConnectStateChanged;
		void ISphinxOPCClientXEvents.OnControllerConnectStateChanged()
		{
			if(_OnControllerConnectStateChanged != null)
				_OnControllerConnectStateChanged();
		}
		public event ISphinxOPCClientXEvents_OnControllerConnectStateChangedEventHandler OnControllerConnectStateChanged
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnControllerConnectStateChanged += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnControllerConnectStateChanged -= value; }
		}
		/// <summary>
		/// Has no arguments. A handler that keeps a controller list has to reread the whole list,
		/// because the callback gives no count and no IDs.
		/// </summary>
		event ISphinxOPCClientXEvents_OnControllerCountChangedEventHandler _OnControllerCountChanged;
		void ISphinxOPCClientXEvents.OnControllerCountChanged()
		{
			if(_OnControllerCountChanged != null)
				_OnControllerCountChanged();
		}
		public event ISphinxOPCClientXEvents_OnControllerCountChangedEventHandler OnControllerCountChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _OnControllerCountChanged += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _OnControllerCountChanged -= value; }
		}
		/// <summary>
		/// Unlike the lineid/dpuid events, this one does not name a controller, so a Dots
		/// collection cannot tell from the callback alone whether its own dots changed.
		/// </summary>
		event ISphinxOPCClientXEvents_OnControllerDotStateChangedEventHandler _OnControllerDotStateChanged;
		void ISphinxOPCClientXEvents.OnControllerDotStateChanged()
		{
			if(_OnControllerDotStateChanged != null)
				_OnControllerDotStateChanged();
		}
		public event ISphinxOPCClientXEvents_OnControllerDotStateChangedEventHandler OnControllerDotStateChanged
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnControllerDotStateChanged += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnControllerDotStateChanged -= value; }
		}
		/// <summary>
		/// The pair to OnConnected. Removing handlers does not detach the sink from the client; the
		/// client can still call in.
		/// </summary>
		event ISphinxOPCClientXEvents_OnDisconnectedEventHandler _OnDisconnected;
		void ISphinxOPCClientXEvents.OnDisconnected()
		{
			if(_OnDisconnected != null)
				_OnDisconnected();
		}
		public event ISphinxOPCClientXEvents_OnDisconnectedEventHandler OnDisconnected
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnDisconnected += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnDisconnected -= value; }
		}
		/// <summary>
		/// Per-controller notification: the arguments are forwarded in the order the client gives,
		/// lineid first.
		/// </summary>
		event ISphinxOPCClientXEvents_OnDoorATGChangedEventHandler _OnDoorATGChanged;
		void ISphinxOPCClientXEvents.OnDoorATGChanged(int lineid, int dpuid)
		{
			if(_OnDoorATGChanged != null)
				_OnDoorATGChanged(lineid, dpuid);
		}
		public event ISphinxOPCClientXEvents_OnDoorATGChangedEventHandler OnDoorATGChanged
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnDoorATGChanged += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnDoorATGChanged -= value; }
		}
		/// <summary>
		/// Per-controller, forwarded like OnDoorATGChanged.
		/// </summary>
		event ISphinxOPCClientXEvents_OnDoorCFGChangedEventHandler _OnDoorCFGChanged;
		void ISphinxOPCClientXEvents.OnDoorCFGChanged(int lineid, int dpuid)
		{
			if(_OnDoorCFGChanged != null)
				_OnDoorCFGChanged(lineid, dpuid);
		}
		public event ISphinxOPCClientXEvents_OnDoorCFGChangedEventHandler OnDoorCFGChanged
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnDoorCFGChanged += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnDoorCFGChanged -= value; }
		}
		/// <summary>
		/// Per-controller, forwarded like OnDoorATGChanged.
		/// </summary>
		event ISphinxOPCClientXEvents_OnDoorSTGChangedEventHandler _OnDoorSTGChanged;
		void ISphinxOPCClientXEvents.OnDoorSTGChanged(int lineid, int dpuid)
		{
			if(_OnDoorSTGChanged != null)
				_OnDoorSTGChanged(lineid, dpuid);
		}
		public event ISphinxOPCClientXEvents_OnDoorSTGChangedEventHandler OnDoorSTGChanged
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnDoorSTGChanged += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnDoorSTGChanged -= value; }
		}
		/// <summary>
		/// Per-controller. The pair matches Controller.LineID and Controller.DPUID, which Dots uses
		/// to select its dots.
		/// </summary>
		event ISphinxOPCClientXEvents_OnDotLinkChangedEventHandler _OnDotLinkChanged;
		void ISphinxOPCClientXEvents.OnDotLinkChanged(int lineid, int dpuid)
		{
			if(_OnDotLinkChanged != null)
				_OnDotLinkChanged(lineid, dpuid);
		}
		public event ISphinxOPCClientXEvents_OnDotLinkChangedEventHandler OnDotLinkChanged
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnDotLinkChanged += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnDotLinkChanged -= value; }
		}
		/// <summary>
		/// Per-controller, forwarded without checking that the pair names a known controller.
		/// </summary>
		event ISphinxOPCClientXEvents_OnEventDriverChangedEventHandler _OnEventDriverChanged;
		void ISphinxOPCClientXEvents.OnEventDriverChanged(int lineid, int dpuid)
		{
			if(_OnEventDriverChanged != null)
				_OnEventDriverChanged(lineid, dpuid);
		}
		public event ISphinxOPCClientXEvents_OnEventDriverChangedEventHandler OnEventDriverChanged
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnEventDriverChanged += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnEventDriverChanged -= value; }
		}
		/// <summary>
		/// Has no arguments.
		/// </summary>
		event ISphinxOPCClientXEvents_OnEventsSaveFlagChangedEventHandler _OnEventsSaveFlagChanged;
		void ISphinxOPCClientXEvents.OnEventsSaveFlagChanged()
		{
			if(_OnEventsSaveFlagChanged != null)
				_OnEventsSaveFlagChanged();
		}
		public event ISphinxOPCClientXEvents_OnEventsSaveFlagChangedEventHandler OnEventsSaveFlagChanged
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnEventsSaveFlagChanged += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnEventsSaveFlagChanged -= value; }
		}
		/// <summary>
		/// Per-controller, forwarded like the other lineid/dpuid events.
		/// </summary>
		event ISphinxOPCClientXEvents_OnFloorLevelChangedEventHandler _OnFloorLevelChanged;
		void ISphinxOPCClientXEvents.OnFloorLevelChanged(int lineid, int dpuid)
		{
			if(_OnFloorLevelChanged != null)
				_OnFloorLevelChanged(lineid, dpuid);
		}
		public event ISphinxOPCClientXEvents_OnFloorLevelChangedEventHandler OnFloorLevelChanged
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnFloorLevelChanged += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnFloorLevelChanged -= value; }
		}
		/// <summary>
		/// Forwarded like OnAPBEvents and OnCardEvents. The count is not checked against the data
		/// here.
		/// </summary>
		event ISphinxOPCClientXEvents_OnHardwareEventsEventHandler _OnHardwareEvents;
		void ISphinxOPCClientXEvents.OnHardwareEvents(object Data, int EventCount)
		{
			if(_OnHardwareEvents != null)
				_OnHardwareEvents(Data, EventCount);
		}
		public event ISphinxOPCClientXEvents_OnHardwareEventsEventHandler OnHardwareEvents
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnHardwareEvents += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnHardwareEvents -= value; }
		}
		/// <summary>
		/// Has no arguments.
		/// </summary>
		event ISphinxOPCClientXEvents_OnSpecialDatesChangedEventHandler _OnSpecialDatesChanged;
		void ISphinxOPCClientXEvents.OnSpecialDatesChanged()
		{
			if(_OnSpecialDatesChanged != null)
				_OnSpecialDatesChanged();
		}
		public event ISphinxOPCClientXEvents_OnSpecialDatesChangedEventHandler OnSpecialDatesChanged
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnSpecialDatesChanged += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnSpecialDatesChanged -= value; }
		}
		/// <summary>
		/// Has no arguments.
		/// </summary>
		event ISphinxOPCClientXEvents_OnSummerWinterTimesChangedEventHandler _OnSummerWinterTimesChanged;
		void ISphinxOPCClientXEvents.OnSummerWinterTimesChanged()
		{
			if(_OnSummerWinterTimesChanged != null)
				_OnSummerWinterTimesChanged();
		}
		public event ISphinxOPCClientXEvents_OnSummerWinterTimesChangedEventHandler OnSummerWinterTimesChanged
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnSummerWinterTimesChanged += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnSummerWinterTimesChanged -= value; }
		}
		/// <summary>
		/// Has no arguments.
		/// </summary>
		event ISphinxOPCClientXEvents_OnSuperPINChangedEventHandler _OnSuperPINChanged;
		void ISphinxOPCClientXEvents.OnSuperPINChanged()
		{
			if(_OnSuperPINChanged != null)
				_OnSuperPINChanged();
		}
		public event ISphinxOPCClientXEvents_OnSuperPINChangedEventHandler OnSuperPINChanged
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnSuperPINChanged += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnSuperPINChanged -= value; }
		}
		/// <summary>
		/// Per-controller, forwarded like the other lineid/dpuid events.
		/// </summary>
		event ISphinxOPCClientXEvents_OnTempCardATGChangedEventHandler _OnTempCardATGChanged;
		void ISphinxOPCClientXEvents.OnTempCardATGChanged(int lineid, int dpuid)
		{
			if(_OnTempCardATGChanged != null)
				_OnTempCardATGChanged(lineid, dpuid);
		}
		public event ISphinxOPCClientXEvents_OnTempCardATGChangedEventHandler OnTempCardATGChanged
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnTempCardATGChanged += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnTempCardATGChanged -= value; }
		}
		/// <summary>
		/// Has no arguments.
		/// </summary>
		event ISphinxOPCClientXEvents_OnTempCardATTChangedEventHandler _OnTempCardATTChanged;
		void ISphinxOPCClientXEvents.OnTempCardATTChanged()
		{
			if(_OnTempCardATTChanged != null)
				_OnTempCardATTChanged();
		}
		public event ISphinxOPCClientXEvents_OnTempCardATTChangedEventHandler OnTempCardATTChanged
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnTempCardATTChanged += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnTempCardATTChanged -= value; }
		}
		/// <summary>
		/// Has no arguments.
		/// </summary>
		event ISphinxOPCClientXEvents_OnTempCardPINChangedEventHandler _OnTempCardPINChanged;
		void ISphinxOPCClientXEvents.OnTempCardPINChanged()
		{
			if(_OnTempCardPINChanged != null)
				_OnTempCardPINChanged();
		}
		public event ISphinxOPCClientXEvents_OnTempCardPINChangedEventHandler OnTempCardPINChanged
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnTempCardPINChanged += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnTempCardPINChanged -= value; }
		}
		/// <summary>
		/// Has no arguments.
		/// </summary>
		event ISphinxOPCClientXEvents_OnTempCardsChangedEventHandler _OnTempCardsChanged;
		void ISphinxOPCClientXEvents.OnTempCardsChanged()
		{
			if(_OnTempCardsChanged != null)
				_OnTempCardsChanged();
		}
		public event ISphinxOPCClientXEvents_OnTempCardsChangedEventHandler OnTempCardsChanged
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnTempCardsChanged += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnTempCardsChanged -= value; }
		}
		/// <summary>
		/// Has no arguments.
		/// </summary>
		event ISphinxOPCClientXEvents_OnTempCardTimeChangedEventHandler _OnTempCardTimeChanged;
		void ISphinxOPCClientXEvents.OnTempCardTimeChanged()
		{
			if(_OnTempCardTimeChanged != null)
				_OnTempCardTimeChanged();
		}
		public event ISphinxOPCClientXEvents_OnTempCardTimeChangedEventHandler OnTempCardTimeChanged
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnTempCardTimeChanged += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnTempCardTimeChanged -= value; }
		}
		/// <summary>
		/// Has no arguments.
		/// </summary>
		event ISphinxOPCClientXEvents_OnTempDatesChangedEventHandler _OnTempDatesChanged;
		void ISphinxOPCClientXEvents.OnTempDatesChanged()
		{
			if(_OnTempDatesChanged != null)
				_OnTempDatesChanged();
		}
		public event ISphinxOPCClientXEvents_OnTempDatesChangedEventHandler OnTempDatesChanged
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnTempDatesChanged += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnTempDatesChanged -= value; }
		}
		/// <summary>
		/// Per-controller, forwarded like the other lineid/dpuid events.
		/// </summary>
		event ISphinxOPCClientXEvents_OnTempFloorLevelChangedEventHandler _OnTempFloorLevelChanged;
		void ISphinxOPCClientXEvents.OnTempFloorLevelChanged(int lineid, int dpuid)
		{
			if(_OnTempFloorLevelChanged != null)
				_OnTempFloorLevelChanged(lineid, dpuid);
		}
		public event ISphinxOPCClientXEvents_OnTempFloorLevelChangedEventHandler OnTempFloorLevelChanged
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnTempFloorLevelChanged += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnTempFloorLevelChanged -= value; }
		}
		/// <summary>
		/// Last callback of the interface. Any new callback added to ISphinxOPCClientXEvents needs
		/// a matching method here, or the class no longer compiles against the interop assembly.
		/// </summary>
		event ISphinxOPCClientXEvents_OnWiegandFormatChangedEventHandler _OnWiegandFormatChanged;
		void ISphinxOPCClientXEvents.OnWiegandFormatChanged()
		{
			if(_OnWiegandFormatChanged != null)
				_OnWiegandFormatChanged();
		}
		public event ISphinxOPCClientXEvents_OnWiegandFormatChangedEventHandler OnWiegandFormatChanged
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { _OnWiegandFormatChanged += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		 remove { _OnWiegandFormatChanged -= value; }
		}
	}
}
