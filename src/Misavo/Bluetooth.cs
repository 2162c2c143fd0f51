/*
 * Holds the GATT ids the app looks for, and the per-peripheral link state that owns their Windows
 * handles. BleUuid builds standard ids from their 16-bit short forms. It groups them into Wanted,
 * a map from each service to the characteristics to match on it, with the device information
 * characteristics mapped to the fields they fill. BleLink keeps the open device, its services and
 * every handler it added, so Release can undo them in order: handlers first, then services, then
 * the device.
 */
using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Windows.Threading;

using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Foundation;
using Windows.Security.Cryptography;
using IBuffer = Windows.Storage.Streams.IBuffer;
using GattReadResult = Windows.Devices.Bluetooth.GenericAttributeProfile.GattReadResult;
using GattCommunicationStatus = Windows.Devices.Bluetooth.GenericAttributeProfile.GattCommunicationStatus;

using uniffi.misavo;
using JsonArray = System.Collections.Generic.IEnumerable<System.Text.Json.JsonElement>;
using Any = System.Object;

#nullable disable
namespace Misavo;
#pragma warning disable CA1416 // Platform compatibility, we know what we run on since we're already bound to Windows

/// <summary>All GATT ids. The standard ones are the shortened 16-bit ids padded with the standard base suffix.</summary>
internal static class BleUuid
{
    /// <summary>
    /// X4 pads to four uppercase hex digits, so any ushort fills the slot exactly; for example
    /// 0x180D becomes 0000180D-0000-1000-8000-00805F9B34FB.
    /// </summary>
    public static Guid Short(ushort value) => new($"0000{value:X4}-0000-1000-8000-00805F9B34FB");

    public static readonly Guid TreadmillService = Short(0x1826), TreadmillData = Short(0x2ACD);
    public static readonly Guid IndoorBikeData = Short(0x2AD2);
    public static readonly Guid RunningService = Short(0x1814), RunningMeasurement = Short(0x2A53);
    public static readonly Guid CyclingPowerService = Short(0x1818), CyclingPowerMeasurement = Short(0x2A63);
    public static readonly Guid CyclingSpeedService = Short(0x1816), CyclingSpeedMeasurement = Short(0x2A5B);
    public static readonly Guid HeartRateService = Short(0x180D), HeartRateMeasurement = Short(0x2A37);
    public static readonly Guid FitnessMachineControlPoint = Short(0x2AD9);
    public static readonly Guid ZwiftRideService = Short(0xFC82);
    /// <summary>
    /// These four are full 128-bit ids rather than padded short ones, and Wanted looks for the same
    /// three characteristics under both this service and ZwiftRideService.
    /// </summary>
    public static readonly Guid ZwiftService = new("00000001-19CA-4651-86E5-FA29DCDD09D1"),
                                ZwiftAsync = new("00000002-19CA-4651-86E5-FA29DCDD09D1"),
                                ZwiftSyncRx = new("00000003-19CA-4651-86E5-FA29DCDD09D1"),
                                ZwiftSyncTx = new("00000004-19CA-4651-86E5-FA29DCDD09D1");
    public static readonly Guid DeviceInformation = Short(0x180A);
    /// <summary>
    /// The keys are characteristic ids, and Wanted reuses them as the characteristics of
    /// DeviceInformation, so a field added here is also matched.
    /// </summary>
    public static readonly Dictionary<Guid, DeviceInfoField> DeviceInfoFields = new()
    {
        [Short(0x2A29)] = DeviceInfoField.Manufacturer, [Short(0x2A24)] = DeviceInfoField.Model,
        [Short(0x2A26)] = DeviceInfoField.Firmware, [Short(0x2A27)] = DeviceInfoField.Hardware,
        [Short(0x2A28)] = DeviceInfoField.Software
    };

    /// <summary>What to find on each service, in characteristic matching.</summary>
    public static readonly Dictionary<Guid, Guid[]> Wanted = new()
    {
        [TreadmillService] = [TreadmillData, IndoorBikeData, FitnessMachineControlPoint],
        [RunningService] = [RunningMeasurement],
        [CyclingPowerService] = [CyclingPowerMeasurement],
        [CyclingSpeedService] = [CyclingSpeedMeasurement],
        [HeartRateService] = [HeartRateMeasurement],
        [ZwiftRideService] = [ZwiftAsync, ZwiftSyncRx, ZwiftSyncTx],
        [ZwiftService] = [ZwiftAsync, ZwiftSyncRx, ZwiftSyncTx],
        [DeviceInformation] = [.. DeviceInfoFields.Keys]
    };

    /// <summary>The fitness machine data characteristics of machines that are not bikes.</summary>
    public static readonly Guid[] NotBikes = [Short(0x2ACD), Short(0x2ACE), Short(0x2ACF), Short(0x2AD0), Short(0x2AD1)];
}

/// <summary>One open GATT link to a peripheral.</summary>
internal sealed class BleLink
{
    public BleLink(Peripheral peripheral) => Peripheral = peripheral;
    public Peripheral Peripheral { get; }
    public BluetoothLEDevice Device;
    public bool Ready;
    public readonly List<GattDeviceService> Services = [];
    /// <summary>
    /// Each pair keeps the exact delegate added to ValueChanged, because removing an event handler
    /// needs that same delegate instance.
    /// </summary>
    public readonly List<(GattCharacteristic, TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs>)> Subscribed = [];

    /// <summary>To drop this link, we stop the notifications, and then the services then the radio.</summary>
    public void Release()
    {
        foreach ((GattCharacteristic characteristic, var handler) in Subscribed)
        {
            // Every step swallows its exception so that one failing handle doesn't stop the rest
            // from being released.
            try { characteristic.ValueChanged -= handler; } catch { }
        }
        // Clearing the lists means a second Release finds nothing left to undo.
        Subscribed.Clear();
        foreach (GattDeviceService service in Services)
        {
            try { service.Dispose(); } catch { }
        }
        Services.Clear();
        // Device may still be null if the link never got one; setting it to null afterwards keeps
        // a repeat Release from disposing it twice.
        try { Device?.Dispose(); } catch { }
        Device = null;
    }
}
