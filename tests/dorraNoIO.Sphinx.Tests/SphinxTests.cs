using System;
using System.Collections.Generic;
using System.Linq;
using SphinxOPCClientXControl1;
using Xunit;

namespace dorraNo.IO.Sphinx.Tests
{
    public class SphinxTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own database file.
        /// </summary>
        readonly Site site = new Site();
        readonly List<Sphinx> opened = new List<Sphinx>();

        public void Dispose()
        {
            foreach (Sphinx sphinx in opened)
                sphinx.Dispose();
            site.Dispose();
        }

        Sphinx Open(bool login = false)
        {
            var sphinx = new Sphinx(site.ConnectionString);
            opened.Add(sphinx);
            if (login)
                sphinx.Login("admin", "secret");
            return sphinx;
        }

        [Fact]
        public void OpensTheDatabaseOrRefusesTheConnectionString()
        {
            Open();
            // A path that can't be opened is refused with its cause kept as InnerException; a
            // string with a provider but no data source is refused too.
            var missing = Assert.Throws<IOSystemConnectionException>(() => new Sphinx("Data Source=/nonexistent/sphinx.db"));
            Assert.NotNull(missing.InnerException);
            Assert.Throws<IOSystemConnectionException>(() => new Sphinx("Provider=Microsoft.ACE.OLEDB.12.0"));
        }

        [Fact]
        public void LogsInOnlyWithTheOperatorsPassword()
        {
            Sphinx sphinx = Open();
            // A wrong password and an unknown operator are both refused; only the first message is
            // checked.
            var e = Assert.Throws<IOSystemConnectionException>(() => sphinx.Login("admin", "wrong"));
            Assert.Equal("Unable to login.", e.Message);
            Assert.Throws<IOSystemConnectionException>(() => sphinx.Login("nobody", "secret"));
            sphinx.Login("admin", "secret");
        }

        [Fact]
        public void ControllersAreFoundByLineAndDpuOrById()
        {
            ISystem system = Open(login: true);
            Assert.Equal(2, system.Controllers.Count);
            // Through ISystem, controllers are keyed by DPUID as text; the Sphinx indexer takes
            // line and DPUID and must return the very same object.
            Assert.Equal(new[] { "1", "2" }, system.Controllers.Select(c => c.ID));

            Controller store = (Controller)system.Controllers["2"];
            Assert.Equal("Store room", store.Name);
            Assert.Same(store, ((Sphinx)system).Controllers[1, 2]);

            Assert.Throws<IOItemNotFoundException>(() => system.Controllers["3"]);
            Assert.Throws<IOItemNotFoundException>(() => ((Sphinx)system).Controllers[2, 2]);

            // A controller on another line with the same DPUID is a controller of its own.
            site.Execute("Insert Into Access_Dpues Values (2, 1, 1, 1, 'TC312', '2.04', 'Gate', 1)");
            // Both the database path and the client path must keep (1, 1) and (2, 1) apart.
            foreach (bool login in new[] { false, true })
            {
                Controllers controllers = Open(login).Controllers;
                Assert.Equal(3, controllers.Count);
                Assert.Equal(("Main entrance", "Gate"), (controllers[1, 1].Name, controllers[2, 1].Name));
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DotsTellTheirKindAndValues(bool login)
        {
            Controller main = Open(login).Controllers[1, 1];
            Assert.Equal(6, main.Dots.Count);
            // The six dots are 1, 2, 64, 68, 80 and 96, so 3 is absent; a device key that is not a
            // number throws FormatException rather than not-found.
            Assert.Throws<IOItemNotFoundException>(() => main.Dots[3]);
            Assert.Throws<FormatException>(() => ((IDevices)main.Dots)["door"]);

            IDevice door = ((IController)main).Devices["1"];
            Assert.Equal("Front door", door.Name);
            Assert.Equal(DeviceType.Lock, door.Type);
            Assert.False(door.ReadOnly);
            Assert.Equal(ValueType.Enumeration, door.ValueType);
            Assert.Equal(DotStates.DoorNormal, door.Value);
            Assert.Equal(7, door.Values.Count());
            Assert.Equal("Anti pass back", door.Values.Last().Name);

            IDevice relay = main.Dots[64];
            Assert.Equal((DeviceType.Relay, false, ValueType.Boolean, (object)false), (relay.Type, relay.ReadOnly, relay.ValueType, relay.Value));
            Assert.Equal(new object[] { 2, 0, 1 }, relay.Values.Select(v => v.Value));
            IDevice siren = main.Dots[68];
            Assert.Equal(DeviceType.Output, siren.Type);
            IDevice button = main.Dots[80];
            Assert.Equal((DeviceType.Switch, true), (button.Type, button.ReadOnly));
            IDevice dotLock = main.Dots[96];
            // Dot 96 has DotTypes.Other, yet it is exposed as a writable ReaderAction device.
            Assert.Equal((DeviceType.ReaderAction, false), (dotLock.Type, dotLock.ReadOnly));
            Assert.Equal(DotTypes.Other, main.Dots[96].Type);
        }

        [Fact]
        public void SettingADotTellsTheClientAndRaisesALiveEvent()
        {
            Sphinx sphinx = Open(login: true);
            Controller main = sphinx.Controllers[1, 1];
            Dot relay = main.Dots[64];
            Dot siren = main.Dots[68];
            var events = new List<IEvent>();
            var comEvents = new List<IEvent>();
            sphinx.NewIOEvent += (sender, e) => events.Add(e.Event);
            sphinx.NewIOEventC += comEvents.Add;
            // Changed behind the driver's back: only a reload shows it.
            site.Execute("Update Access_Dots Set DotST=1 Where DotID=68");

            ((IDevice)relay).Value = true;

            // Writing true stores 1 as DotST through the client.
            Assert.Equal(DotStates.PortOpen, relay.State);
            Assert.Equal(1, site.Scalar("Select DotST From Access_Dots Where LineID=1 And DPUID=1 And DotID=64"));
            Assert.Equal(true, ((IDevice)siren).Value);
            IEvent live = Assert.Single(events);
            // The same event object is expected on both NewIOEvent and NewIOEventC.
            Assert.Same(live, Assert.Single(comEvents));
            Assert.Equal("Extension relay opened", live.Type);
            Assert.Equal("Extension relay opened", live.Description);
            Assert.Equal(EventPriority.Normal, live.Priority);
            Assert.Same(main, live.Controller());
            Assert.Same(relay, live.Device());
            Assert.Equal("", live.Person);
            // Hardware event IDs are H followed by 32 lowercase hex digits; card and area events
            // start with C and A instead.
            Assert.Matches("^H[0-9a-f]{32}$", live.ID);
            Assert.True(DateTime.Now - live.Time < TimeSpan.FromMinutes(1));

            relay.State = DotStates.PortClose;
            Assert.Equal("Extension relay closed", events.Last().Type);
            main.Dots[1].State = DotStates.DoorAlwaysOpenManual;
            Assert.Equal(DotStates.DoorAlwaysOpenManual, ((IController)main).Devices["1"].Value);
            Assert.Equal("Door status changed", events.Last().Type);
        }

        [Fact]
        public void ADotKeepsItsStateWhenTheClientRefusesIt()
        {
            Dot relay = Open().Controllers[1, 1].Dots[64];
            Record.Exception(() => relay.State = DotStates.PortOpen);
            Assert.Equal(DotStates.PortClose, relay.State);
            // A string is not accepted as a relay's boolean value.
            Assert.Throws<FormatException>(() => ((IDevice)relay).Value = "open");
        }

        [Fact]
        public void APresentedCardRaisesAnEventNamingItsHolder()
        {
            Sphinx sphinx = Open(login: true);
            var events = new List<IEvent>();
            sphinx.NewIOEvent += (sender, e) => events.Add(e.Event);

            // Known card 1001 at the front door, unknown card 4242 at the back door, then known
            // card 1002 at door 1 of controller (1, 2); the test expects the sample to hold that
            // door in anti-pass-back, so the third swipe becomes an area event raised through
            // OnAPBEvents.
            SphinxOPCClientX.PresentCard(1, 1, 1, 1001);
            SphinxOPCClientX.PresentCard(1, 1, 2, 4242);
            SphinxOPCClientX.PresentCard(1, 2, 1, 1002);

            Assert.Equal(new[] { "Valid card swiped by Ada Lovelace", "Invalid card swiped", "User area/extent changed by Alan Turing" }, events.Select(e => e.Description));
            Assert.Equal("Ada Lovelace", events[0].Person);
            Assert.Equal(new[] { EventPriority.Normal, EventPriority.Medium, EventPriority.Normal }, events.Select(e => e.Priority));
            Assert.Equal(new[] { 'C', 'C', 'A' }, events.Select(e => e.ID[0]));
            // An unknown card keeps its number even though it names no one.
            Assert.Equal(4242, ((Event)events[1]).CardSerial);
            Assert.Equal("Back door", events[1].Device().Name);
        }

        [Fact]
        public void HistoryComesFromTheThreeTablesInTimeOrder()
        {
            // The window runs from 10:00:00 to 10:00:00 the next day: row 5 at 09:59:59 falls
            // outside it, and row 9, exactly at the end, is included.
            site.Execute(@"Delete From Access_TransEvent; Delete From Access_TransCard; Delete From Access_TransArea;
                Insert Into Access_TransEvent Values (7, '2026-03-01 10:00:05', 1, 1, 1, 3);
                Insert Into Access_TransEvent Values (8, '2026-03-01 10:00:01', 1, 1, 1, 18);
                Insert Into Access_TransEvent Values (9, '2026-03-02 10:00:00', 1, 1, 1, 9);
                Insert Into Access_TransCard Values (3, '2026-03-01 10:00:03', 1, 1, 2, 49, '1002', 2);
                Insert Into Access_TransArea Values (4, '2026-03-01 10:00:02', 1, 2, 1, 56, '1001', 1);
                Insert Into Access_TransArea Values (5, '2026-03-01 09:59:59', 1, 2, 1, 56, '1001', 1);");
            ISystem system = Open();
            DateTime start = new DateTime(2026, 3, 1, 10, 0, 0), end = new DateTime(2026, 3, 2, 10, 0, 0);

            List<IEvent> history = system.GetEvents(start, end).ToList();

            // The three tables merge into one time order: 10:00:01, :02, :03 and :05, then the
            // next day.
            Assert.Equal(new[] { "H8", "A4", "C3", "H7", "H9" }, history.Select(e => e.ID));
            Assert.Equal(new DateTime(2026, 3, 1, 10, 0, 1), history[0].Time);
            // Code 9 is expected to get a fallback description and Uknown priority.
            Assert.Equal(new[] { "Door open unusually", "User area/extent changed", "Invalid door/time for card by Alan Turing", "Controller turned off", "Event code XXClockError" },
                history.Select(e => e.Description));
            Assert.Equal(new[] { EventPriority.Medium, EventPriority.Normal, EventPriority.Medium, EventPriority.High, EventPriority.Uknown },
                history.Select(e => e.Priority));
            // Ending one second earlier drops H9, and the hardware filter drops A4 and C3.
            Assert.Equal(new[] { 8, 7 }, ((Sphinx)system).GetEvents(EventTypes.Hardware, start, end.AddSeconds(-1)).Select(e => e.ID));
            // With no end, every card event from start onward is returned; the card number is read
            // from the text column as 1002.
            Assert.Equal(1002, ((Sphinx)system).GetEvents(EventTypes.Card, start).Single().CardSerial);
        }

        [Fact]
        public void RecordsReadBackFieldByFieldWithTextCutAtItsSize()
        {
            // The model exactly fills its 20-byte field; the name and the dot name are 53
            // characters, three more than their 50-byte fields.
            string model = new string('M', 20), name = new string('N', 50), dotName = new string('D', 50);
            site.Execute("Update Access_Dpues Set Model=@model, DPUName=@name, Version='3.0', DoorCount=8, DpuType=8 Where DPUID=2;" +
                "Update Access_Dots Set DotName=@dotName, DotType=2, DotST=129 Where DPUID=2", ("@model", model), ("@name", name + "xyz"), ("@dotName", dotName + "xyz"));

            Controller fromDatabase = Open().Controllers[1, 2];
            // Read from the database, the name stays whole.
            Assert.Equal(name + "xyz", fromDatabase.Name);

            Controller fromClient = Open(login: true).Controllers[1, 2];
            // Read through the client, the name is cut to 50 characters; DotST 129 is 128 plus 1,
            // and the test expects it to read as DoorNormalManual.
            Assert.Equal((1, 2, DPUTypes.TC388, model, "3.0", name), (fromClient.LineID, fromClient.DPUID, fromClient.Type, fromClient.Model, fromClient.Version, fromClient.Name));
            Dot dot = fromClient.Dots[1];
            Assert.Equal((1, dotName, DotTypes.Input, DotStates.DoorNormalManual), (dot.ID, dot.Name, dot.Type, dot.State));
        }

        [Fact]
        public void ShutdownUndoesTheSetup()
        {
            Sphinx sphinx = Open(login: true);
            Sphinx other = Open(login: true);
            var events = new List<IEvent>();
            sphinx.NewIOEvent += (sender, e) => events.Add(e.Event);

            Dot relay = other.Controllers[1, 1].Dots[64];
            // Both drivers are connected, so a change made through other also reaches sphinx.
            relay.State = DotStates.PortOpen;
            Assert.Single(events);

            ((ISystem)sphinx).Shutdown();
            // After Shutdown the same kind of change no longer reaches sphinx.
            relay.State = DotStates.PortClose;
            Assert.Single(events);
            sphinx.Dispose();

            other.Dispose();
            // With both drivers disposed, no client is connected, and PresentCard throws.
            Assert.Throws<InvalidOperationException>(() => SphinxOPCClientX.PresentCard(1, 1, 1, 1001));
        }
    }
}
