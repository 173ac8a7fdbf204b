using System;
using System.Runtime.InteropServices;

/// <summary>
/// \addtogroup BriviRix
/// dorraNoIO SPHINX API
/// \{
/// </summary>
/// \addtogroup Enumerations and structs
/// \{
namespace dorraNo.IO.Sphinx
{
  /// <summary>
  /// Cradle codes
  /// </summary>
  public enum DPUTypes
  {
    TC312 = 0x1,
    TC322 = 0x2,
    TC344 = 0x4,
    /// <summary>
    /// TC344 and TC348 share 0x4, and TC312 and LPU8100 share 0x1. These names are aliases of the
    /// same value, so ToString on such a value may return either name.
    /// </summary>
    TC348 = 0x4,
    TC388 = 0x8,
    LPU8100 = 0x1
  }

  /// <summary>
  /// Enumerators with values for Event codes
  /// </summary>
  [ComVisible(true)]
  public enum EventCodes
  {
    ControllerReset = 1,
    XXClearAll = 2,
    ControllerPowerOff = 3,
    ControllerPowerOn = 4,
    XXDataDestroyed = 5,
    XXDoorConfigDestroyed = 6,
    XXTransactionRecordDestroyed = 7,
    XXClockInitialised = 8,
    XXClockError = 9,
    DoorOpened = 16,
    DoorClosed = 17,
    DoorOpenedUnusual = 18,
    DoorClosedUnusual = 19,
    DoorOpenTooLong = 20,
    DoorExitButton = 21,
    DoorLockOpened = 22,
    DoorLockClosed = 23,
    DoorLocked = 24,
    DoorUnlocked = 25,
    XXDoorOpenSuperPIN = 32,
    XXInvalidSuperPIN = 33,
    XXDoorOpenPIN = 34,
    XXThreateningPIN = 35,
    XXInvalidPIN = 36,
    CardSwipedInvalid = 48,
    CardSwipedInvalidDoor = 49,
    XXInvalidArea = 50,
    XXFirstCard = 51,
    CardSwipedSupervisor = 52,
    XXInvalidSupervisorArea = 53,
    CardSwipedValid = 54,
    XXSupervisorOpenedDoorPIN = 55,
    UserAreaChanged = 56,
    XXInvalidPINEnterSafety = 57,
    XXValidCardIn = 59,
    XXValidCardOut = 60,
    XXConfigureCardRegister = 64,
    XXSetupAccessTimeZone = 65,
    XXSetupUserPin = 66,
    XXSetupUserArea = 67,
    DoorExitButtonReleased = 69,
    XXBackToNormal = 70,
    XXManualStatus = 71,
    DoorReaderEnabled = 72,
    DoorReaderDisabled = 73,
    DoorExitButtonEnabled = 80,
    DoorExitButtonDisabled = 81,
    ExtensionInputActive = 82,
    ExtensionInputInactive = 83,
    ExtensionRelayOpened = 84,
    ExtensionRelayClosed = 85,
    DoorStatusChanged = 86,
    XXEnterSummerTime = 87,
    XXExitWinterTime = 88,
    XXTemporaryCardLostAccess = 96,
    XXInvalidTemporaryCard = 97,
    XXTemporaryCardInvalidArea = 98,
    XXTemporaryCardInvalidPIN = 99,
    XXTemporaryCardNoPIN = 100,
    XXTemporaryCardDisabled = 102,
    XXTemporaryCardEntry = 103,
    XXTemporaryCardDuressPIN = 104,
    XXTemporaryCardAreaChanged = 105,
    XXPINOnly = 106,
    ControllerEventsFull = 107,
    ControllerDisconnected = 255
  }

  /// <summary>
  /// Enumerators with values for Event types
  /// </summary>
  [ComVisible(true)]
  public enum EventTypes
  {
    Unknown = 0,
    Hardware = 1,
    Card = 2,
    ABP = 3
  }

  /// <summary>
  /// CardNo overlays the other fields. CardID holds its low two bytes and CardZn its high two.
  /// Byte1 to Byte4 hold the single bytes, low to high. For example, on a little-endian machine
  /// CardNo 0x00020005 gives CardID 5, CardZn 2, Byte1 5 and Byte3 2.
  /// </summary>
  [StructLayout(LayoutKind.Explicit, Pack = 2)]
  internal struct CardNumber
  {
    [FieldOffset(0)]
    public UInt32 CardNo;
    [FieldOffset(0)]
    public Int16 CardID;
    [FieldOffset(2)]
    public Int16 CardZn;
    [FieldOffset(0)]
    public Byte Byte1;
    [FieldOffset(1)]
    public Byte Byte2;
    [FieldOffset(2)]
    public Byte Byte3;
    [FieldOffset(3)]
    public Byte Byte4;
  }

  /// <summary>
  /// Controller information unmanaged structure
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 2)]
  internal struct ControllerInfo
  {
    /// <summary>
    /// The field order, Pack = 2 and the SizeConst values must match the unmanaged record exactly.
    /// A change here shifts every later field read from the client's array.
    /// </summary>
    public int LineID;  //Line number
    public int DPUID;  //Controller ID
    public int DoorCount;  //Cradle channel count
    public int DPUType;  //Controller type
    /// <summary>
    /// ByValTStr marshals a fixed inline character buffer. Text longer than SizeConst is cut off.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
    public string Model;  //Controller model
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
    public string Version;  //Controller version
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
    public string Name;  //Controller name
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
    public string HostName;  //Controller belonging to the host name  
    /// <summary>
    /// These are single-byte flags. The reserve bytes keep Connected at its expected offset.
    /// </summary>
    public Byte IsLiftCtrl;  //Is lift controller
    public Byte IsTimeCtrl;  //Is time controller
    public Byte IsLinkCtrl;  //Is interlock controller
    public Byte SupportTempCard;  //Support temporary card
    public Byte SupportSuperPIN;  //Support duress PIN
    public Byte Reserve0;
    public Byte Reserve1;
    public Byte Connected;  //Connected
  }

  public enum DotTypes
  {
    Unkown = 0,
    Door = 1,
    Input = 2,
    Output = 3,
    Other = 4
  }

  /// <summary>
  /// Door, port and control states share one byte range, so the same number has several names.
  /// Which name applies depends on the point's DotType. Manual variants have the 0x80 bit set. For
  /// example, DoorNormal 1 becomes DoorNormalManual 129, which is also the value of PortOpenManual.
  /// </summary>
  public enum DotStates : byte
  {
    DoorBackToAutomatic = 0,
    DoorNormal = 1,
    DoorSleep = 2,
    DoorAlwaysOpen = 3,
    DoorAlwaysClosed = 4,
    DoorCardAndPIN = 5,
    DoorAPB = 6,
    DoorNormalManual = 129,
    DoorSleepManual = 130,
    DoorAlwaysOpenManual = 131,
    DoorAlwaysClosedManual = 132,
    DoorCardAndPINManual = 133,
    DoorAPBManual = 134,

    PortBackToAutomatic = 2,
    PortClose = 0,
    PortOpen = 1,
    PortCloseManual = 128,
    PortOpenManual = 129,

    ControlEnabled = 0,
    ControlDisabled = 1
  }

  /// <summary>
  /// Door state unmanaged structure
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 2)]
  internal struct DotInfo
  {
    public int DotID;  //door number
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
    public string DotName;  //port name
    public int DotType;  //Type of port
    /// <summary>
    /// Read this value with DotStates, taking DotType into account.
    /// </summary>
    public int DotState;  //Port state
    public Byte DotByHand;  //Whether controlled by hand
    public Byte Reserve0;
    public Byte Reserve1;
    public Byte Reserve2;
  }

  /// <summary>
  /// Event record unmanaged structure
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 48)]
  internal struct EventInfo
  {
    public Int16 wYear;  //Year
    public Int16 wMonth;  //Month
    public Int16 wDayOfWeek;  //Day of the week
    public Int16 wDay;  //Day
    public Int16 wHour;  //Hour
    public Int16 wMinute;  //Minute
    public Int16 wSecond;  //Second
    public Int16 wMilliseconds;  //Millisecond
    public int LineID;  //Line number
    public int DPUID;  //Cradle ID number
    public int DotID;  //Door sequence number
    public int EventCode;  //Event code
    public int CardNumber;  //card
    public int PersonnelID;  //Person id
    public int EnterArea;  //Enter the area
    public int ExitArea;  //Out of the area
  }

  /// <summary>
  /// Personnel unmanaged structure
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 2, Size = 100)]
  internal struct PersonnelInfo
  {
    public int PersonnelID;
    public int DeptID;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
    public string LastName;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
    public string FirstName;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
    public string PersonnelCode;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
    public string Sex;
    /// <summary>
    /// This embeds the 4-byte union, so the card number sits inline in the record.
    /// </summary>
    public CardNumber CardNumber;
    public int CardPINID;
    public Byte IsDelete;
    public Byte Reserve0;
    public Byte Reserve1;
    public Byte Reserve2;

  }
}
/// \}
/// \}
